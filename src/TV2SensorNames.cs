/*
 * Keeps a shared map from device to port to sensor name, with a single instance created on first
 * access to Instance. updateNames inserts or replaces a name and creates the inner per-device map
 * the first time a device is seen; it holds the same lock that guards creation of the instance.
 * getSensorName returns the stored name, or null when the device or the port is unknown.
 */
using System;
using System.Collections.Generic;

namespace TView
{
    class TV2SensorNames
    {
        /// <summary>
        /// The outer key is the device and the inner key is the port; for example,
        /// updateNames("D1","2","Temp") makes getSensorName("D1","2") return "Temp".
        /// </summary>
        private Dictionary<String, Dictionary<String, String>> deviceSensorNames;

        private static TV2SensorNames instance;
        /// <summary>
        /// One lock object guards both the lazy creation of the instance and the updates.
        /// </summary>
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
                    // The null check sits inside the lock, so two threads cannot each create an
                    // instance.
                    if (instance == null)
                    {
                        instance = new TV2SensorNames();
                    }
                    return TV2SensorNames.instance;
                }
            }
        }

        public void updateNames(String device, String port, String name)
        {
            Dictionary<String, String> portNames;

            lock (thisLock)
            {
                if (deviceSensorNames.TryGetValue(device, out portNames))
                {
                    String oldName;
                    if (portNames.TryGetValue(port, out oldName))
                    {
                        // A port that is already present has its name replaced; a new port is
                        // added instead.
                        portNames[port] = name;
                    }
                    else
                    {
                        portNames.Add(port, name);
                    }
                }
                else
                {
                    // The first name stored for a device creates that device's port map.
                    portNames = new Dictionary<String, String>();
                    portNames.Add(port, name);
                    deviceSensorNames.Add(device, portNames);
                }
            }
        }

        public String getSensorName(String device, String port)
        {
            Dictionary<String, String> portNames;
            // Stays null unless both lookups succeed.
            String sensorName = null;

            if (deviceSensorNames.TryGetValue(device, out portNames))
            {
                String name;
                if (portNames.TryGetValue(port, out name))
                {
                    sensorName = name;
                }
            }
            return sensorName;
        }

    }
}
