/*
 * Holds how a device is reached as a configuration element, so its connection type and address can
 * be read from and written to stored configuration.
 */
using System.Configuration;

namespace TView
{
    /// <summary>
    /// Where a device is reached; for IP the address is "host:port". Stored with the device.
    /// </summary>
    public class DevicePort : ConfigurationElement
    {
        public enum ConnectionType
        {
            IP,
            Serial
        }

        [ConfigurationProperty("Connection", IsRequired = true)]
        public ConnectionType Connection
        {
            // Both values live in the element's property bag under the names given in their
            // attributes. Each is marked required.
            get { return (ConnectionType)this["Connection"]; }
            set { this["Connection"] = value; }
        }

        [ConfigurationProperty("Address", IsRequired = true)]
        public string Address
        {
            get { return (string)this["Address"]; }
            set { this["Address"] = value; }
        }

        /// <summary>
        /// The configuration system needs a parameterless constructor to create the element before
        /// loading its values.
        /// </summary>
        public DevicePort()
        {
        }

        public DevicePort(ConnectionType connection, string address)
        {
            Connection = connection;
            Address = address;
        }
    }
}
