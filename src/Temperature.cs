using System;

namespace TView
{
    /// <summary>
    /// The unit temperatures are shown in, kept in the user's settings. Temperatures are always
    /// kept in Celsius; only what is shown follows this setting.
    /// </summary>
    public class Temperature
    {
        public enum Units { CELSIUS, FAHRENHEIT }

        public delegate void SettingChangedDelegate(Temperature sender, Units new_setting);

        /// <summary>
        /// Raised after the setting has changed and been saved.
        /// </summary>
        public event SettingChangedDelegate SettingChanged;

        private static volatile Temperature _instance = null;
        private static readonly object _sync_root = new object();

        private Temperature()
        {
        }

        public static Temperature Instance
        {
            get
            {
                if (_instance == null)
                {
                    lock (_sync_root)
                    {
                        if (_instance == null) _instance = new Temperature();
                    }
                }
                return _instance;
            }
        }

        public Units Setting
        {
            get
            {
                return Properties.Settings.Default.TemperatureUnits;
            }
            set
            {
                if (value == Properties.Settings.Default.TemperatureUnits) return;
                Properties.Settings.Default.TemperatureUnits = value;
                Properties.Settings.Default.Save();
                SettingChanged?.Invoke(this, value);
            }
        }

        public static double CelsiusToFahrenheit(double celsius)
        {
            return celsius * 9.0 / 5.0 + 32.0;
        }

        public static double FahrenheitToCelsius(double fahrenheit)
        {
            return (fahrenheit - 32.0) * 5.0 / 9.0;
        }
    }
}
