/*
 * Lets the configuration system load and store DownloadSchedule elements keyed by each schedule's
 * ID; Add, RemoveAt and Clear pass straight through to the base collection.
 */
using System;
using System.Configuration;

namespace TView
{
    /// <summary>
    /// The stored download schedules, keyed by schedule ID.
    /// </summary>
    public class DownloadScheduleElementCollection : ConfigurationElementCollection
    {
        public DownloadScheduleElementCollection()
        {
        }

        protected override ConfigurationElement CreateNewElement()
        {
            return new DownloadSchedule();
        }

        /// <summary>
        /// The element name is parsed as the ID; a name that is not an integer makes
        /// Convert.ToInt32 throw FormatException.
        /// </summary>
        protected override ConfigurationElement CreateNewElement(string elementName)
        {
            DownloadSchedule schedule = new DownloadSchedule();
            schedule.ID = Convert.ToInt32(elementName);
            return schedule;
        }

        /// <summary>
        /// Keying by ID means two schedules with the same ID cannot both be held.
        /// </summary>
        protected override object GetElementKey(ConfigurationElement element)
        {
            return ((DownloadSchedule)element).ID;
        }

        /// <summary>
        /// The index is a position in the collection, not a schedule ID.
        /// </summary>
        public DownloadSchedule this[int index]
        {
            get
            {
                return (DownloadSchedule)BaseGet(index);
            }
        }

        public void Add(DownloadSchedule schedule)
        {
            BaseAdd(schedule);
        }

        protected override void BaseAdd(ConfigurationElement element)
        {
            // Passing false makes adding a duplicate ID an error rather than a silent replace.
            BaseAdd(element, false);
        }

        public void RemoveAt(int index)
        {
            BaseRemoveAt(index);
        }

        public void Clear()
        {
            BaseClear();
        }
    }
}
