using System.Collections.Specialized;
using System.Configuration;

namespace TView.Properties
{
    /// <summary>
    /// The user's settings, kept in the user's config file.
    /// </summary>
    public sealed class Settings : ApplicationSettingsBase
    {
        private static readonly Settings defaultInstance = (Settings)Synchronized(new Settings());

        public static Settings Default => defaultInstance;

        /// <summary>
        /// How long, in milliseconds, downloaded device and sensor information is reused.
        /// </summary>
        [UserScopedSetting, DefaultSettingValue("60000")]
        public int InfoCacheTimeout { get => (int)this["InfoCacheTimeout"]; set => this["InfoCacheTimeout"] = value; }

        [UserScopedSetting, DefaultSettingValue("3")]
        public int EmailAlertRetries { get => (int)this["EmailAlertRetries"]; set => this["EmailAlertRetries"] = value; }

        [UserScopedSetting, DefaultSettingValue("100")]
        public int EmailAlertQueueLength { get => (int)this["EmailAlertQueueLength"]; set => this["EmailAlertQueueLength"] = value; }

        /// <summary>
        /// How long, in milliseconds, the device links wait between two looks for devices at the
        /// addresses to scan.
        /// </summary>
        [UserScopedSetting, DefaultSettingValue("10000")]
        public int DeviceScanInterval { get => (int)this["DeviceScanInterval"]; set => this["DeviceScanInterval"] = value; }

        /// <summary>
        /// The addresses to look for devices at, as "&lt;connection&gt; &lt;address&gt;".
        /// </summary>
        [UserScopedSetting]
        public StringCollection PortRangesToScan { get => (StringCollection)this["PortRangesToScan"]; set => this["PortRangesToScan"] = value; }

        /// <summary>
        /// The unit temperatures are shown in.
        /// </summary>
        [UserScopedSetting, DefaultSettingValue("CELSIUS")]
        public TView.Temperature.Units TemperatureUnits { get => (TView.Temperature.Units)this["TemperatureUnits"]; set => this["TemperatureUnits"] = value; }

        /// <summary>
        /// The unit pressures are shown in.
        /// </summary>
        [UserScopedSetting, DefaultSettingValue("WATERCOLUMNS")]
        public TView.Pressure.Units PressureUnits { get => (TView.Pressure.Units)this["PressureUnits"]; set => this["PressureUnits"] = value; }

        /// <summary>
        /// The user name that signs chart files ("" while none is given).
        /// </summary>
        [UserScopedSetting, DefaultSettingValue("")]
        public string UserName { get => (string)this["UserName"]; set => this["UserName"] = value; }

        /// <summary>
        /// The password that encrypts and signs chart files, protected for the current user
        /// (ProtectedData), in base64 ("" while none is given).
        /// </summary>
        [UserScopedSetting, DefaultSettingValue("")]
        public string UserPassword { get => (string)this["UserPassword"]; set => this["UserPassword"] = value; }

        /// <summary>
        /// Milliseconds between two readings of a device's current values and new samples.
        /// </summary>
        [UserScopedSetting, DefaultSettingValue("10000")]
        public int CurrentReadingInterval { get => (int)this["CurrentReadingInterval"]; set => this["CurrentReadingInterval"] = value; }
    
        [UserScopedSetting, DefaultSettingValue("400")]
        public int CurrentReadingPanelWidth { get => (int)this["CurrentReadingPanelWidth"]; set => this["CurrentReadingPanelWidth"] = value; }

        [UserScopedSetting, DefaultSettingValue("200")]
        public int CurrentReadingChartHeight { get => (int)this["CurrentReadingChartHeight"]; set => this["CurrentReadingChartHeight"] = value; }

        [UserScopedSetting, DefaultSettingValue("12")]
        public float CurrentReadingTitleFontSize { get => (float)this["CurrentReadingTitleFontSize"]; set => this["CurrentReadingTitleFontSize"] = value; }

        [UserScopedSetting, DefaultSettingValue("14")]
        public float CurrentReadingValueFontSize { get => (float)this["CurrentReadingValueFontSize"]; set => this["CurrentReadingValueFontSize"] = value; }

        [UserScopedSetting, DefaultSettingValue("800")]
        public int AutoDownloadChartWidth { get => (int)this["AutoDownloadChartWidth"]; set => this["AutoDownloadChartWidth"] = value; }

        [UserScopedSetting, DefaultSettingValue("400")]
        public int AutoDownloadChartHeight { get => (int)this["AutoDownloadChartHeight"]; set => this["AutoDownloadChartHeight"] = value; }
    }
}
