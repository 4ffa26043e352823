/*
 * Keeps the addresses to scan in the user settings as strings made of a connection type name, a
 * space and an address. GetPorts rebuilds a port from each string. Add and Remove edit the list
 * and save the settings straight away. One lock guards both the creation of the single instance
 * and every read or change of the list.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using TView.Properties;

namespace TView
{
    /// <summary>
    /// The stored list of addresses to look for devices at, kept in the user's settings as
    /// "&lt;connection&gt; &lt;address&gt;" entries.
    /// </summary>
    public class DevicePortRangesToScanDatabase
    {
        private static readonly object syncRoot = new object();
        private static DevicePortRangesToScanDatabase instance;

        public static DevicePortRangesToScanDatabase Instance
        {
            get
            {
                lock (syncRoot)
                {
                    // The instance is created on first use, under the same lock as the list.
                    if (instance == null) instance = new DevicePortRangesToScanDatabase();
                    return instance;
                }
            }
        }

        private DevicePortRangesToScanDatabase()
        {
        }

        /// <summary>
        /// The stored addresses, in the order they were added.
        /// </summary>
        public List<DevicePort> GetPorts()
        {
            lock (syncRoot)
            {
                List<DevicePort> ports = new List<DevicePort>();
                StringCollection entries = Settings.Default.PortRangesToScan;
                if (entries == null) return ports;
                foreach (string entry in entries)
                {
                    // The string is split at its first space, so "IP host:port" gives the type
                    // "IP" and the address "host:port".
                    int space = entry.IndexOf(' ');
                    DevicePort.ConnectionType connection = (DevicePort.ConnectionType)Enum.Parse(typeof(DevicePort.ConnectionType), entry.Substring(0, space));
                    ports.Add(DevicePortFactory.GetDevicePort(connection, entry.Substring(space + 1)));
                }
                return ports;
            }
        }

        public void Add(DeviceIPPortRange range)
        {
            // Both kinds of range add only the single port they hold.
            Add(range.Port);
        }

        public void Add(DeviceSerialPortRange range)
        {
            Add(range.Port);
        }

        private void Add(DevicePort port)
        {
            lock (syncRoot)
            {
                // When no list has been saved yet, a new one is started.
                StringCollection entries = Settings.Default.PortRangesToScan ?? new StringCollection();
                // The enum name and the address are written in the same form that GetPorts parses.
                string entry = port.Connection + " " + port.Address;
                // Matching is on the whole string, so the same address under another connection
                // type is kept as a separate entry.
                if (entries.Contains(entry)) return;
                entries.Add(entry);
                Settings.Default.PortRangesToScan = entries;
                Settings.Default.Save();
            }
        }

        /// <summary>
        /// Removes the entry with this address, whatever its connection.
        /// </summary>
        public void Remove(string address)
        {
            lock (syncRoot)
            {
                StringCollection entries = Settings.Default.PortRangesToScan;
                if (entries == null) return;
                // The loop walks backward so that RemoveAt does not shift entries still to be
                // checked. Every entry with this address is removed.
                for (int i = entries.Count - 1; i >= 0; i--)
                    if (entries[i].Substring(entries[i].IndexOf(' ') + 1) == address) entries.RemoveAt(i);
                // Assigning the list back and calling Save keep the change for the next run.
                Settings.Default.PortRangesToScan = entries;
                Settings.Default.Save();
            }
        }
    }
}
