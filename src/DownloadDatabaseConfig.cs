/*
 * Defines the configuration elements a download schedule is stored as: the device it reads, a base
 * file name, how often a new file is started, and a collection of port numbers keyed by the number
 * itself. Each property reads or writes through the ConfigurationElement indexer inside a lock on
 * the element.
 */
using System;
using System.Configuration;
using System.Net.NetworkInformation;

namespace TView
{
    /// <summary>
    /// One port number, stored as the required "Port" attribute.
    /// </summary>
    public class PortConfigurationElement : ConfigurationElement
    {
        [System.Configuration.ConfigurationPropertyAttribute("Port", IsRequired = true)]
        public int Port { get { lock (this) { return (int)this["Port"]; } } set { lock (this) { this["Port"] = value; } } }
        public PortConfigurationElement ()
        {
        }
        public PortConfigurationElement(int port)
        {
            Port = port;
        }
    };

    /// <summary>
    /// Ports are keyed by their number, so lookups and removals go by that number.
    /// </summary>
    public class PortCollection : ConfigurationElementCollection
    {
        public PortCollection()
        {
        }

	    protected override ConfigurationElement CreateNewElement()
	    {
		    PortConfigurationElement port = new PortConfigurationElement();
		    port.Port = 0;

		    return port;
	    }

        /// <summary>
        /// The element name is read as the port number; a non-numeric name throws from
        /// Convert.ToInt32.
        /// </summary>
        protected override ConfigurationElement CreateNewElement(string elementName)
	    {
		    PortConfigurationElement port = new PortConfigurationElement();
		    port.Port = Convert.ToInt32(elementName);

		    return port;
	    }

	    protected override object GetElementKey(ConfigurationElement element) {
            return ((PortConfigurationElement)element).Port;
	    }

        public PortConfigurationElement this[ int index ]
        {
	        get { return (PortConfigurationElement)BaseGet(index); }
	        // Replaces the entry at index, inserting the new one at the same position.
	        set {
		        if ( BaseGet(index) != null ) {
			        BaseRemoveAt( index );
		        }
		        BaseAdd( index , value );
	        }
        }

        public void Add(PortConfigurationElement port)
        {
            BaseAdd(port);
        }
        /// <summary>
        /// Duplicate-key checks are turned off, so adding a port that is already present does not
        /// throw.
        /// </summary>
        protected override void BaseAdd(ConfigurationElement element)
        {
            BaseAdd( element, false );
        }

        /// <summary>
        /// Does nothing when this element is not in the collection; otherwise it removes by its
        /// port number key.
        /// </summary>
        public void Remove( PortConfigurationElement port )
        {
            if (BaseIndexOf(port) >= 0)
			    BaseRemove( port.Port );
        }
        public void RemoveAt(int index)
        {
            BaseRemoveAt(index);
        }

        public void Remove( string name )
        {
	        // the keys are the port numbers, so the text is read as one
	        BaseRemove(int.Parse(name));
        }

        public void Clear()
        {
            BaseClear();
        }
    }

    /// <summary>
    /// One stored schedule; ID is the key DownloadDatabase finds schedules by, and DeviceID ties
    /// the schedule to a device.
    /// </summary>
    public class DownloadSchedule : System.Configuration.ConfigurationElement, ICloneable
    {
        public enum NewFileFrequencyEnum
        {
            DAILY,
            MONTHLY,
            SEMI_ANNUALLY,
            ANNUALLY
        };
        [System.Configuration.ConfigurationPropertyAttribute("ID", IsRequired = true)]
        public int ID { get { lock (this) { return (int)this["ID"]; } } set { lock (this) { this["ID"] = value; } } }
        [System.Configuration.ConfigurationPropertyAttribute("DeviceID", IsRequired = true)]
        public int DeviceDataID { get { lock (this) { return (int)this["DeviceID"]; } } set { lock (this) { this["DeviceID"] = value; } } }
        [System.Configuration.ConfigurationPropertyAttribute("FilenameBase", IsRequired = true)]
        public string FilenameBase { get { lock (this) { return (string)this["FilenameBase"]; } } set { lock (this) { this["FilenameBase"] = value; } } }
        [System.Configuration.ConfigurationPropertyAttribute("NewFileFrequency", IsRequired = true)]
        public NewFileFrequencyEnum NewFileFrequency { get { lock (this) { return (NewFileFrequencyEnum)this["NewFileFrequency"]; } } set { lock (this) { this["NewFileFrequency"] = value; } } }
        [System.Configuration.ConfigurationPropertyAttribute("Ports", IsRequired = true)]
        public PortCollection Ports { get { lock (this) { return (PortCollection)this["Ports"]; } } set { lock (this) { this["Ports"] = value; } } }

        /// <summary>
        /// Copies each value and builds new port elements, so the copy shares no
        /// PortConfigurationElement with the original; a null Ports becomes an empty collection.
        /// </summary>
        public object Clone()
        {
            DownloadSchedule copy = new DownloadSchedule();
            copy.ID = ID;
            copy.DeviceDataID = DeviceDataID;
            copy.FilenameBase = FilenameBase;
            copy.NewFileFrequency = NewFileFrequency;
            PortCollection ports = new PortCollection();
            if (Ports != null)
                foreach (PortConfigurationElement port in Ports)
                    ports.Add(new PortConfigurationElement(port.Port));
            copy.Ports = ports;
            return copy;
        }

        public DownloadSchedule DeepCopy()
        {
            return (DownloadSchedule)this.Clone();
        }
    };
}
