/*
 * Exposes the schedules stored in the configuration file as a section whose one property, the
 * "DownloadDatabase" element, is read and written as a DownloadScheduleElementCollection.
 */
using System;
using System.Configuration;

namespace TView
{
    /// <summary>
    /// The config file section that holds DownloadDatabase's schedules.
    /// </summary>
    public class DownloadDatabaseConfigurationSection : ConfigurationSection
    {
        public DownloadDatabaseConfigurationSection()
        {
        }

        [ConfigurationProperty("DownloadDatabase")]
        public TView.DownloadScheduleElementCollection DownloadDatabaseElement
        {
            get
            {
                return (DownloadScheduleElementCollection)this["DownloadDatabase"];
            }
            set
            {
                this["DownloadDatabase"] = value;
            }
        }
    }
}
