using System;

namespace TView
{
    /// <summary>
    /// The unit pressures are shown in, kept in the user's settings. Pressures are always kept in
    /// hectopascals; only what is shown follows this setting. Water columns are inches of water
    /// (at 4 degrees Celsius): 1 inch of water is 2.49089 hPa.
    /// </summary>
    public class Pressure
    {
        public enum Units { WATERCOLUMNS, HECTOPASCALS }

        public delegate void SettingChangedDelegate(Pressure sender, Units new_setting);

        /// <summary>
        /// Raised after the setting has changed and been saved.
        /// </summary>
        public event SettingChangedDelegate SettingChanged;

        private const double HECTOPASCALS_PER_WATERCOLUMN = 2.49089;

        private static volatile Pressure _instance = null;
        private static readonly object _sync_root = new object();

        private Pressure()
        {
        }

        public static Pressure Instance
        {
            get
            {
                if (_instance == null)
                {
                    lock (_sync_root)
                    {
                        if (_instance == null) _instance = new Pressure();
                    }
                }
                return _instance;
            }
        }

        public Units Setting
        {
            get
            {
                return Properties.Settings.Default.PressureUnits;
            }
            set
            {
                if (value == Properties.Settings.Default.PressureUnits) return;
                Properties.Settings.Default.PressureUnits = value;
                Properties.Settings.Default.Save();
                SettingChanged?.Invoke(this, value);
            }
        }

        public static double HectoPascalsToWaterColumns(double hectopascals)
        {
            return hectopascals / HECTOPASCALS_PER_WATERCOLUMN;
        }

        public static double WaterColumnsToHectoPascals(double water_columns)
        {
            return water_columns * HECTOPASCALS_PER_WATERCOLUMN;
        }
    }
}
