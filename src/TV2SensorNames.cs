using System;
using System.Collections.Generic;

namespace TView
{
    /// <summary>
    /// Holds one display name per sensor port, grouped by device.
    /// </summary>
    class TV2SensorNames
    {
        private Dictionary<String, Dictionary<String, String>> deviceSensorNames;

        private static TV2SensorNames instance;
        private static readonly Object thisLock = new Object();

        private TV2SensorNames()
        {
            deviceSensorNames = new Dictionary<string, Dictionary<string, string>>();
        }

        public static TV2SensorNames Instance
        {
            get
            {
                lock (thisLock)
                {
                    if (instance == null)
                    {
                        instance = new TV2SensorNames();
                    }
                    return TV2SensorNames.instance;
                }
            }
        }

        /// <summary>
        /// Replaces the name if the device already has this port, and adds it otherwise. A device
        /// seen for the first time gets a new port map.
        /// </summary>
        public void updateNames(String device, String port, String name)
        {
            Dictionary<String, String> devs;

            lock (thisLock)
            {
                // Dictionary rejects a null key, so device and port must not be null.
                if (deviceSensorNames.TryGetValue(device, out devs))
                {
                    String name2;
                    if (devs.TryGetValue(port, out name2))
                    {
                        devs[port] = name;
                    }
                    else
                    {
                        devs.Add(port, name);
                    }
                }
                else
                {
                    devs = new Dictionary<String, String>();
                    devs.Add(port, name);
                    deviceSensorNames.Add(device, devs);
                }
            }
        }

        /// <summary>
        /// Returns null when either the device or the port has no entry.
        /// </summary>
        public String getDeviceName(String device, String port)
        {
            Dictionary<String, String> devs;
            String devName = null;

            if (deviceSensorNames.TryGetValue(device, out devs))
            {
                String name;
                if (devs.TryGetValue(port, out name))
                {
                    devName = name;
                }
            }
            return devName;
        }

    }
}
