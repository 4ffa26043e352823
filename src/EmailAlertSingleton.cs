using System;
using System.Configuration;

namespace TView
{
    /// <summary>
    /// The alert settings in force: loaded from the EmailAlert section of the user's config file
    /// (the file that also holds DeviceDatabase) on first use, and replaced by Save.
    /// </summary>
    public class EmailAlertSingleton
    {
        private const string SectionName = "EmailAlert";

        static object syncRoot = new Object();
        static volatile EmailAlert instance = null;

        public static EmailAlert Instance
        {
            get
            {
                if (ReferenceEquals(instance, null))
                {
                    lock (syncRoot)
                    {
                        if (ReferenceEquals(instance, null))
                            instance = Load();
                    }
                }
                return instance;
            }
        }

        /// <summary>
        /// Sends to the given address, or to the configured SendTo list when it is empty.
        /// </summary>
        public static void Send(string body, string address)
        {
            if (string.IsNullOrEmpty(address))
                Instance.Send(body);
            else
                Instance.Send(body, address);
        }

        /// <summary>
        /// Writes the settings to the user's config file and puts them in force as read back from
        /// it. Throws when the file cannot be written.
        /// </summary>
        public static void Save(EmailAlert settings)
        {
            lock (syncRoot)
            {
                Configuration config = OpenConfiguration();
                EmailAlertConfigurationSection section = (EmailAlertConfigurationSection)config.GetSection(SectionName);
                if (section == null)
                {
                    section = new EmailAlertConfigurationSection();
                    section.SectionInformation.Type = "TView.EmailAlertConfigurationSection, TViewIP";
                    config.Sections.Add(SectionName, section);
                }
                section.EmailAlertConfiguration = new EmailAlertConfiguration(settings);
                config.Save(ConfigurationSaveMode.Modified);
                Debug.log("E-mail alert settings saved to " + config.FilePath);
                instance = Load();
            }
        }

        /// <summary>
        /// The stored settings; the defaults (alerts off) when there are none or they cannot be read.
        /// </summary>
        internal static EmailAlert Load()
        {
            try
            {
                EmailAlertConfigurationSection section = (EmailAlertConfigurationSection)OpenConfiguration().GetSection(SectionName);
                if (section != null)
                    return new EmailAlert(section.EmailAlertConfiguration);
            }
            catch (Exception e)
            {
                Debug.status("Unable to read the e-mail alert settings");
                Debug.log("Exception error: " + e.Message + Environment.NewLine + e.StackTrace);
            }
            return new EmailAlert();
        }

        // The user's file, opened on its own as DeviceDatabase opens it.
        internal static Configuration OpenConfiguration()
        {
            ExeConfigurationFileMap fileMap = new ExeConfigurationFileMap();
            fileMap.ExeConfigFilename = ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.PerUserRoamingAndLocal).FilePath;
            return ConfigurationManager.OpenMappedExeConfiguration(fileMap, ConfigurationUserLevel.None);
        }
    }
}
