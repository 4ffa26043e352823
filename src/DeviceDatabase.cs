/*
 * Keeps the list of known devices in a section of the per-user roaming configuration file.
 * DeviceDatabase is a singleton built on first use of Instance. Loading reads the section; if it
 * is missing, it copies the file from the newest older version directory, or else adds an empty
 * section, and then saves the file. If loading fails outright, the file is backed up and replaced
 * by an empty database. DeviceData entries are configuration elements keyed by an integer ID, and
 * their property setters write the whole database back through SaveConfiguration. Lookups and
 * changes go through a Mutex, and additions, naming and removals are announced through events.
 */
using System;
using System.Configuration;
using System.Xml.Serialization;
using System.IO;
using Microsoft.Win32;
using System.Collections.Generic;
using System.Threading;
using System.Diagnostics;
using System.Linq;
using System.Windows.Forms;

namespace TView
{
    /// <summary>
    /// One device entry in the per-user config file. Setting any property saves the whole database,
    /// except while _no_save is set or when this instance is not the one stored in the database.
    /// The entry also owns a debug window, made on a thread of its own and run by the UI thread.
    /// </summary>
    public class DeviceData : ConfigurationElement
    {
        /// <summary>
        /// True while the ID and DeviceInfo constructor fills in the properties, so those setters
        /// write nothing.
        /// </summary>
        private bool _no_save;
        DeviceComDebugForm _debug_form;
		/// <summary>
		/// The thread that built the form. KillDebugForm clears it.
		/// </summary>
		Thread _debug_form_thread;
		
		// debug form handling.  The debug form is made on its own thread, but must coordinate
		// with the application thread to shutdown.
		object _sync;
		/// <summary>
		/// KillDebugForm, registered with TViewExit when the form is made. It is kept so that
		/// Cleanup can remove the same delegate.
		/// </summary>
		TViewExit.ShutdownCallbackDelegate _shutdown_callback;

        /// <summary>
        /// Closes the form, forgets it and unregisters the shutdown callback. A second call finds
        /// _debug_form null and returns. Both the shutdown callback and DeviceDatabase.Remove call
        /// it.
        /// </summary>
        public void KillDebugForm()
        {
			lock (_sync)
			{
				if (_debug_form == null) return;

				// CloseForm runs under _sync, so a CreateDebugForm call on another thread waits
				// until the form is gone.
				_debug_form.CloseForm();
				_debug_form = null;
				_debug_form_thread = null;
				Cleanup();
			};
        }

        delegate void SetDebugFormVisibleDelegate(bool value);


		/// <summary>
		/// Runs on the thread that CreateDebugForm starts. CreateDebugForm holds _sync until it
		/// calls Monitor.Wait, so this lock is taken only after that wait has begun, and the Pulse
		/// below cannot be missed.
		/// </summary>
		void DebugFormThread()
		{
			// NOTE: We have to do a little synchronizing here so that the main thread reads the form only once
			// it is set up.
			lock (_sync)
			{
				// Goes through the private setter, not the getter, so it does not call
				// CreateDebugForm again.
				DebugForm = new DeviceComDebugForm();

				// also add a shutdown
				_shutdown_callback = new TViewExit.ShutdownCallbackDelegate(KillDebugForm);
				TViewExit.AddCallback(_shutdown_callback);

				Monitor.Pulse(_sync);	// notify that it's ok to read the form shutdown, we're done setting that...
			};

			// No message loop runs here: under Mono a second one takes the X events that the main
			// window's scrolling waits for. The form's handle is made on the UI thread that first
			// shows it, and the text logged before waits in the form until then.
		}

		/// <summary>
		/// Makes the form once; later calls return at the null check. Monitor.Wait releases _sync
		/// so the new thread can enter, and it returns only after that thread has set _debug_form.
		/// The caller therefore reads a form that is ready.
		/// </summary>
		void CreateDebugForm()
		{
			// Once shutdown has begun no form is made, which is why DebugForm can return null.
			if (TViewExit.ShuttingDown) return;

			lock (_sync)
			{
				if (_debug_form != null) return;

				_debug_form_thread = new System.Threading.Thread(DebugFormThread);
				_debug_form_thread.Name = "Debug Form Thread";
				_debug_form_thread.Start();

				Monitor.Wait(_sync);
			};
		}


		/// <summary>
		/// When called from KillDebugForm this takes _sync a second time, which a Monitor lock
		/// allows for the thread that already holds it.
		/// </summary>
		void Cleanup() // remove callbacks, etc
		{
			lock (_sync)
			{
				if (_shutdown_callback != null)
				{
					TViewExit.RemoveCallback(_shutdown_callback);
					_shutdown_callback = null;
				}
			};
		}

        /// <summary>
        /// Reading this property makes the form on first use. It is null only if shutdown began
        /// before a form was made.
        /// </summary>
        public DeviceComDebugForm DebugForm
		{
			get
			{
				CreateDebugForm();
				return _debug_form;
			}
			private set
			{
				_debug_form = value;
			}
		}

		public void AppendAllDebugText(string filename)
        {
            // Writes a header line with the device name, then lets the form append its own text to
            // the same file. The form is made first if it does not exist yet.
            File.AppendAllText(filename, Environment.NewLine + "DEVICE: " + Name + Environment.NewLine);
            DebugForm.AppendAllText(filename);
        }

        /// <summary>
        /// A call from a thread other than the form's is queued to the form's thread with
        /// BeginInvoke, which runs this method again there while the caller returns at once.
        /// Showing also activates the window, restores it from minimized and brings it to the
        /// front; hiding only clears FormVisible.
        /// </summary>
        void SetDebugFormVisible(bool value)
        {
            // No form is made once shutdown has begun.
            if (DebugForm == null) return;
            if (DebugForm.InvokeRequired)
            {
                DebugForm.BeginInvoke(new SetDebugFormVisibleDelegate(SetDebugFormVisible), new object[] { value });
            }
            else
            {
                DebugForm.FormVisible = value;
                if (value == true)
                {
                    DebugForm.Activate();
                    if (DebugForm.WindowState == FormWindowState.Minimized) DebugForm.WindowState = FormWindowState.Normal;
                    DebugForm.BringToFront();
                };
            };
        }

        public bool DebugFormVisible
        {
            get
            {
                // Reading this makes the debug form if none exists yet.
                return DebugForm != null && DebugForm.FormVisible;
            }
            set
            {
                SetDebugFormVisible(value);
            }
        }

        /// <summary>
        /// Writes only for the object that Get returns for this ID, so detached copies and entries
        /// not yet stored never save. Get takes the database Mutex, which this thread may already
        /// hold, as in Get(DeviceInfo, true); a Mutex allows that re-entry.
        /// </summary>
        private void SaveIfNeeded()
        {
            if (_no_save) return;
            if (!DeviceDatabase.IsInitialized) return;
            if (DeviceDatabase.Instance.Get(ID) == this) DeviceDatabase.Instance.SaveConfiguration();
        }

        [ConfigurationProperty("ID", IsRequired = true)]
        public int ID
        {
            get
            {
                return (int)this["ID"];
            }
            set
            {
                this["ID"] = value;
                SaveIfNeeded();
            }
        }

        [ConfigurationProperty("Name", IsRequired = true)]
        public string Name
        {
            get
            {
                return (string)this["Name"];
            }
            set
            {
                // Going from null to a name raises DeviceNamed through NameDevice, after the save.
                // NameDevice throws for an empty string, so setting "" on an unnamed entry throws
                // after the value has been stored.
                bool promote = ((Name == null) && (value != null));
                
                this["Name"] = value;
                SaveIfNeeded();
                if (promote) DeviceDatabase.Instance.NameDevice(this);
            }
        }

        [ConfigurationProperty("Type", IsRequired = true)]
        public TView.DeviceType Type
        {
            get
            {
                return (TView.DeviceType)this["Type"];
            }
            set
            {
                this["Type"] = value;
                SaveIfNeeded();
            }
        }

        [ConfigurationProperty("SerialNumber", IsRequired = true)]
        public string SerialNumber
        {
            get
            {
                return (string)this["SerialNumber"];
            }
            set
            {
                this["SerialNumber"] = value;
                SaveIfNeeded();
            }
        }

        [ConfigurationProperty("FirmwareVersion", IsRequired = false)]
        public string FirmwareVersion
        {
            get
            {
                return (string)this["FirmwareVersion"];
            }
            set
            {
                this["FirmwareVersion"] = value;
                SaveIfNeeded();
            }
        }

        [ConfigurationProperty("Port1SensorName", IsRequired = false)]
        public string Port1SensorName
        {
            get
            {
                return (string)this["Port1SensorName"];
            }
            set
            {
                this["Port1SensorName"] = value;
                SaveIfNeeded();
            }
        }

        [ConfigurationProperty("Port2SensorName", IsRequired = false)]
        public string Port2SensorName
        {
            get
            {
                return (string)this["Port2SensorName"];
            }
            set
            {
                this["Port2SensorName"] = value;
                SaveIfNeeded();
            }
        }

        [ConfigurationProperty("Port3SensorName", IsRequired = false)]
        public string Port3SensorName
        {
            get
            {
                return (string)this["Port3SensorName"];
            }
            set
            {
                this["Port3SensorName"] = value;
                SaveIfNeeded();
            }
        }

        [ConfigurationProperty("Port4SensorName", IsRequired = false)]
        public string Port4SensorName
        {
            get
            {
                return (string)this["Port4SensorName"];
            }
            set
            {
                this["Port4SensorName"] = value;
                SaveIfNeeded();
            }
        }

        [ConfigurationProperty("AlertEmailAddress", IsRequired = false)]
        public string AlertEmailAddress
        {
            get
            {
                return (string)this["AlertEmailAddress"];
            }
            set
            {
                this["AlertEmailAddress"] = value;
                SaveIfNeeded();
            }
        }

        [ConfigurationProperty("DevicePort", IsRequired = false)]
        public TView.DevicePort DevicePort
        {
            get
            {
                return (DevicePort)this["DevicePort"];
            }
            set
            {
                this["DevicePort"] = value;
                SaveIfNeeded();
            }
        }

        /// <summary>
        /// Used by DeviceDataElementCollection.CreateNewElement when entries are read from the
        /// file.
        /// </summary>
        public DeviceData()
        {
            _no_save = false;
			
			// init debug form stuff...
			_debug_form_thread = null;
			_debug_form = null;
			_sync = new object();
			_shutdown_callback = null;
        }

        public DeviceData(int id, DeviceInfo device_info)
        {
            // Builds an entry from what a device reported, with no name and no port. The ID is
            // whatever the caller passes, and callers later replace it.
            _no_save = true;    // don't save until we're done initting it

            ID = id;
            Name = null;
            Type = device_info.DeviceType;
            SerialNumber = device_info.SerialNumber;
            FirmwareVersion = device_info.FirmwareVersion;
            AlertEmailAddress = device_info.AlertEmailAddress;
            DevicePort = null;
            // From here on the setters save, but only once this object is the one stored under its
            // ID.
            _no_save = false;

			// init debug form stuff...
			_debug_form_thread = null;
			_debug_form = null;
			_sync = new object();
			_shutdown_callback = null;
		}


    }

    /// <summary>
    /// The configuration section that holds the device collection under the element name
    /// DeviceDatabase.
    /// </summary>
    public class DeviceDatabaseConfigurationSection : ConfigurationSection
    {
        public DeviceDatabaseConfigurationSection()
        {
        }

        [ConfigurationProperty("DeviceDatabase")]
        public TView.DeviceDataElementCollection DeviceDatabaseElement
        {
            get
            {
                return (DeviceDataElementCollection)this["DeviceDatabase"];
            }
            set
            {
                this["DeviceDatabase"] = value;
            }
        }
    }

    public class DeviceDataElementCollection : ConfigurationElementCollection
    {
        public DeviceDataElementCollection()
        {
        }

        protected override ConfigurationElement CreateNewElement()
        {
            DeviceData ret = new DeviceData();
            // Setting ID here writes nothing, because SaveIfNeeded finds either no database or a
            // different object stored under that ID.
            ret.ID = 1;
            return ret;
        }

        protected override ConfigurationElement CreateNewElement(string elementName)
        {
            DeviceData ret = new DeviceData();
            // The element name is read as the integer ID. A non-numeric name makes Convert.ToInt32
            // throw FormatException.
            ret.ID = Convert.ToInt32(elementName);
            return ret;
        }

        protected override object GetElementKey(ConfigurationElement element)
        {
            // Entries are keyed by ID, so the collection treats two entries with the same ID as
            // the same key.
            return ((DeviceData)element).ID;
        }

        public DeviceData this[int index]
        {
            get
            {
                return (DeviceData)BaseGet(index);
            }
            set
            {
                // Replaces by position: the element at index is removed first, then value is
                // inserted at that index.
                if (BaseGet(index) != null)
                {
                    BaseRemoveAt(index);
                };
                BaseAdd(index, value);
            }
        }

        public void Add(DeviceData device)
        {
            BaseAdd(device);
        }

        protected override void BaseAdd(ConfigurationElement element)
        {
            // Passes false, so adding an element whose key is already present raises no exception.
            BaseAdd(element, false);
        }

        public void Remove(DeviceData device)
        {
            // Looks the element up by position first, then removes it by its ID key. An element
            // not in the collection is ignored.
            if (BaseIndexOf(device) >= 0) BaseRemove(device.ID);
        }

        public void RemoveAt(int index)
        {
            BaseRemoveAt(index);
        }

        /// <summary>
        /// int.Parse throws FormatException for text that is not an integer.
        /// </summary>
        public void Remove(string name)
        {
            // the keys are the device IDs, so the text is read as one
            BaseRemove(int.Parse(name));
        }

        public void Clear()
        {
            BaseClear();
        }
    }

    /// <summary>
    /// Singleton holding the device collection. It is built only through Instantiate, which the
    /// Instance getter calls on every access.
    /// </summary>
    public class DeviceDatabase : ConfigurationElement
    {
		/// <summary>
		/// Static lock for the double-checked creation in Instantiate.
		/// </summary>
		static object syncRoot = new object();
        /// <summary>
        /// The next ID to hand out. It has no configuration attribute, so it is not stored. Each
        /// load recomputes it as one above the largest stored ID, and each add raises it by one.
        /// </summary>
        int _next_id;
        /// <summary>
        /// Serializes access to Devices across threads. A Mutex may be re-entered by the thread
        /// that owns it, which the setter save path needs when it runs under this lock.
        /// </summary>
        Mutex _mutex;

        /// <summary>
        /// Private, so instances come only from the loader and Instantiate. Events start empty and
        /// IDs start at 1.
        /// </summary>
        private DeviceDatabase()
        {
            DeviceRemoving = null;
            DeviceRemoved = null;
            DeviceAdded = null;
            DeviceNamed = null;

            NextID = 1;

            _mutex = new System.Threading.Mutex();
        }

        /// <summary>
        /// Builds the database once. If loading fails, the broken file is backed up, the user is
        /// told through the message queue, and an empty database is saved over the file.
        /// </summary>
        public static void Instantiate()
        {
            if (instance == null)
            {
                // don't know that we really need the lock, but it doesn't hurt...
                lock (syncRoot)
                {
                    if (instance == null)
                    {
                        // Sets instance when the load succeeds, and leaves it null when the load
                        // fails before the database is made.
                        GetConfiguration();

                        if (!DeviceDatabase.IsInitialized)
                        {
                            string backup_filename = BackupConfiguration();

                            string msg = "Device config file corrupt.  Ignoring.";
                            if (backup_filename != null) msg += "\nBackup of config file saved to " + backup_filename;
                            
                            // don't save until we alert user of this...
                            MessageQueue.AddMessage(new Message(null, msg, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error));

                            // The loader leaves instance null when it fails: an empty database is
                            // saved over the file.
                            instance = new DeviceDatabase();
                            instance.SaveConfiguration();
                        };
                    };
                };
            };
        }


        /// <summary>
        /// volatile, so the unlocked null check in Instantiate sees a database set by another
        /// thread.
        /// </summary>
        static volatile DeviceDatabase instance;

        public static bool IsInitialized
        {
            get
            {
                // False before the first load, and while a load runs until the database is made,
                // because GetRoamingConfiguration first sets instance to null.
                return (instance != null);
            }
        }

        public static DeviceDatabase Instance
        {
            get
            {
                Instantiate();

                return instance;
            }
        }


        public delegate void DeviceAddedEventHandler(DeviceDatabase sender, int device_data_id);
        public event DeviceAddedEventHandler DeviceAdded;

        public delegate void DeviceNamedEventHandler(DeviceDatabase sender, int device_data_id);
        public event DeviceNamedEventHandler DeviceNamed;

        public delegate void DeviceRemovingEventHandler(DeviceDatabase sender, int device_data_id);
        public event DeviceRemovedEventHandler DeviceRemoving;

        public delegate void DeviceRemovedEventHandler(DeviceDatabase sender, int device_data_id);
        public event DeviceRemovedEventHandler DeviceRemoved;


        /// <summary>
        /// Rejects a device whose name equals that of any entry (two null names count as equal) or
        /// whose serial number matches an entry of compatible type. Otherwise it gives the device
        /// the next ID, stores it and saves. DeviceAdded is raised after the Mutex is released.
        /// </summary>
        internal int Add(DeviceData device)
        {
            _mutex.WaitOne();
            try
            {
                for (int i = 0; i < Devices.Count; i++)
                {
                    if ((Devices[i].Name == device.Name) ||
                        (DeviceTypeCompatible.Test(Devices[i].Type, device.Type) &&
                        (Devices[i].SerialNumber == device.SerialNumber))) throw new Exception("Cannot add this device because it already exists in the database.");
                };
                // device is not in Devices yet, so assigning the ID saves nothing. The explicit
                // SaveConfiguration below writes it.
                device.ID = NextID;
                NextID++;

                Devices.Add(device);
                SaveConfiguration();
            }
            finally
            {
                _mutex.ReleaseMutex();
            };
            if (DeviceAdded != null) DeviceAdded(this, device.ID);

            return device.ID;
        }

        /// <summary>
        /// Matches by compatible type and serial number. On a match it returns a new object
        /// carrying the stored ID and the given port, and that object is not put into Devices. The
        /// loop does not stop, so the last match wins. With no match, the new entry gets the next
        /// ID and is stored. Either way the file is saved.
        /// </summary>
        public DeviceData Add(DeviceInfo device_info, DevicePort device_port)
        {
            _mutex.WaitOne();
            DeviceData device_data = null;
            try
            {
                bool found = false;
                // Until this object is added, ID -1 and later the matched ID both resolve to some
                // other stored object or to none, so its setters save nothing.
                device_data = new DeviceData(-1, device_info);
                for (int i = 0; i < Devices.Count; i++)
                {
                    if (DeviceTypeCompatible.Test(Devices[i].Type, device_info.DeviceType) &&
                        (Devices[i].SerialNumber == device_info.SerialNumber))
                    {
                        found = true;
                        device_data.ID = Devices[i].ID;
                        device_data.DevicePort = device_port;
                        SaveConfiguration();
                    };
                };
                if (!found)
                {
                    device_data.ID = NextID;
                    device_data.DevicePort = device_port;
                    NextID++;
                    Devices.Add(device_data);
                    SaveConfiguration();
                };
            }
            finally
            {
                _mutex.ReleaseMutex();
            };
            return device_data;
        }

        /// <summary>
        /// Linear scan by ID, returning null when the ID is absent. Returning inside try still runs
        /// finally, so the Mutex is released.
        /// </summary>
        public DeviceData Get(int device_data_id)
        {
            _mutex.WaitOne();
            try
            {
                for (int i = 0; i < Devices.Count; i++)
                {
                    DeviceData device = Devices[i];
                    if (device.ID == device_data_id) return device;
                };
            }
            finally
            {
                _mutex.ReleaseMutex();
            };
            return null;
        }

        /// <summary>
        /// Returns the first entry whose name equals device_name by string equality. A null
        /// device_name matches an unnamed entry.
        /// </summary>
        public DeviceData GetByDeviceName(string device_name)
        {
            _mutex.WaitOne();
            try
            {
                for (int i = 0; i < Devices.Count; i++)
                {
                    DeviceData device = Devices[i];
                    if (device.Name == device_name) return device;
                };
            }
            finally
            {
                _mutex.ReleaseMutex();
            };
            return null;
        }

        /// <summary>
        /// Finds the entry by compatible type and serial number. With update_info, the stored type
        /// and firmware are replaced by the reported ones, and each changed setter saves the file
        /// while the Mutex is held.
        /// </summary>
        public DeviceData Get(DeviceInfo device_info, bool update_info = false)
        {
            _mutex.WaitOne();
            try
            {
                for (int i = 0; i < Devices.Count; i++)
                {
                    DeviceData device = Devices[i];
                    if (DeviceTypeCompatible.Test(device.Type, device_info.DeviceType) &&
                        (device.SerialNumber == device_info.SerialNumber))
                    {
                        if (update_info)
                        {
                            // update the name of the device to reflect the returned value (this is important since
                            // it defines what curves get created for the graphs, etc)
                            if (device.Type != device_info.DeviceType) device.Type = device_info.DeviceType;
                            if (device.FirmwareVersion != device_info.FirmwareVersion) device.FirmwareVersion = device_info.FirmwareVersion;
                        };
                        return device;
                    };
                };
            }
            finally
            {
                _mutex.ReleaseMutex();
            };
            return null;
        }

        public void NameDevice(DeviceData device_data)
        {
            // Only announces the naming. The name must already be set and non-empty, or this
            // throws.
            if ((device_data.Name == null) || (device_data.Name.Length == 0)) throw new Exception("Cannot promote unnamed device into named list");

            if (DeviceNamed != null) DeviceNamed(this, device_data.ID);
        }

        [ConfigurationProperty("devices", IsRequired = true)]
        public TView.DeviceDataElementCollection Devices
        {
            get
            {
                return (DeviceDataElementCollection)this["devices"];
            }
            private set
            {
                _mutex.WaitOne();
                try
                {
                    this["devices"] = value;
                }
                finally
                {
                    _mutex.ReleaseMutex();
                };
            }
        }

        public int NextID
        {
            get
            {
                return _next_id;
            }
            set
            {
                _next_id = value;
            }
        }

        /// <summary>
        /// Raises DeviceRemoving, closes the entry's debug form, removes the entry, saves and
        /// raises DeviceRemoved, all while holding the Mutex. It stops at the first matching ID. An
        /// unknown ID does nothing.
        /// </summary>
        public void Remove(int device_data_id)
        {
            _mutex.WaitOne();
            try
            {
                for (int i = 0; i < Devices.Count; i++)
                {
                    DeviceData device = Devices[i];
                    if (device.ID == device_data_id)
                    {
                        if (DeviceRemoving != null) DeviceRemoving(this, device_data_id);
                        
                        device.KillDebugForm();

                        Devices.RemoveAt(i);
                        SaveConfiguration();

                        if (DeviceRemoved != null) DeviceRemoved(this, device_data_id);
                        break;
                    };
                };
            }
            finally
            {
                _mutex.ReleaseMutex();
            };
        }

        public string DeviceName(int device_data_id)
        {
            DeviceData device = Get(device_data_id);
            // Returns an empty string for an unknown ID or an unnamed device.
            if ((device == null) || (device.Name == null)) return "";
            return device.Name;
        }

        /// <summary>
        /// port runs from 1 to 4 here. A stored name of "default" becomes "Port N". Any other port
        /// number, or an unknown ID, gives an empty string. A null stored name is returned as null.
        /// </summary>
        public string SensorName(int device_data_id, int port)
        {
            string ret="";
            DeviceData device = Get(device_data_id);
            if (device != null)
            {
                switch (port)
                {
                    case 1:
                        if (device.Port1SensorName == "default")
                        {
                            ret = "Port 1";
                        }
                        else
                        {
                            ret = device.Port1SensorName;
                        };
                        break;

                    case 2:
                        if (device.Port2SensorName == "default")
                        {
                            ret = "Port 2";
                        }
                        else
                        {
                            ret = device.Port2SensorName;
                        };
                        break;

                    case 3:
                        if (device.Port3SensorName == "default")
                        {
                            ret = "Port 3";
                        }
                        else
                        {
                            ret = device.Port3SensorName;
                        };
                        break;

                    case 4:
                        if (device.Port4SensorName == "default")
                        {
                            ret = "Port 4";
                        }
                        else
                        {
                            ret = device.Port4SensorName;
                        };
                        break;
                };
            };
            return ret;
        }

        /// <summary>
        /// port is zero-based here, so port 0 with no sensor name gives the device name, " Sensor 1
        /// " and the channel name. A sensor name replaces the "Sensor N" part. channel indexes
        /// sensor_info.Channels.
        /// </summary>
        public string CurveName(int device_data_id, DeviceSensorInfo sensor_info, int port, int channel)
        {
            lock (this)
            {
                string channel_name = DeviceChannelTypeConvert.Name(sensor_info.Channels[channel].ChannelType);
                
                if ((sensor_info.SensorName == null) || (sensor_info.SensorName == "")) {
                    return DeviceName(device_data_id) + " Sensor " + (port + 1).ToString() + " " + channel_name;
                } else
                {
                    return DeviceName(device_data_id) + " " + sensor_info.SensorName + " " + channel_name;
                }
            };
        }

        private static string BackupConfiguration()
        {
            // These three methods each forward to their roaming variant.
            return BackupRoamingConfiguration();
        }

        private static void GetConfiguration()
        {
            GetRoamingConfiguration();
        }

        public void SaveConfiguration()
        {
            // Writes the whole device list. Errors are logged, not thrown, so a caller is not told
            // when a save fails.
            SaveRoamingConfiguration();
        }

        /// <summary>
        /// With F as the config file's full name, copies it to F.bak, or if that exists, to the
        /// first free name from F0.bak to F99.bak. Returns null if all of them are taken or the
        /// copy throws.
        /// </summary>
        static string BackupRoamingConfiguration()
        {
            string filename = GetRoamingConfigFilename();
            string backup_filename = filename + ".bak";
            try
            {
                if (File.Exists(backup_filename))
                {
                    // if we make over a hundred of these per run, we are going to destroy storage space
                    for (int i = 0; i < 100; i++)
                    {
                        backup_filename = filename + i.ToString() + ".bak";
                        if (!File.Exists(backup_filename)) break;
                    };
                };
                // If every name was taken, backup_filename is left at F99.bak, which exists, so
                // nothing is copied.
                if (!File.Exists(backup_filename)) File.Copy(filename, backup_filename); else return null;
            }
            catch
            {
                return null;
            };

            return backup_filename;
        }

        /// <summary>
        /// Returns the path of the per-user roaming-and-local configuration file.
        /// </summary>
        static string GetRoamingConfigFilename()
        {
            try
            {
                System.Configuration.Configuration basic_config = ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.PerUserRoamingAndLocal);
                return basic_config.FilePath;
            }
            catch (ConfigurationErrorsException e)
            {
                // a file that does not parse still has a name, so that it can be backed up and replaced
                return e.Filename;
            };
        }

        static string GetPreviousRoamingConfigFilename(string fn, out Version thisVersion, out Version prevVersion)
        {
            string fn_path = Directory.GetParent(fn).FullName;

            thisVersion = new Version(Directory.GetParent(fn).Name);
            prevVersion = null;
            string parent_path = null;

            foreach (var d in Directory.GetParent(fn_path).GetDirectories())
            {
                if (d.FullName == fn_path) continue;

                Version ver;
                try
                {
                    ver = new Version(d.Name);
                }
                catch
                {
                    continue;
                };
                // Equal and newer versions are skipped, so a newer install's file is never chosen.
                if (ver >= thisVersion) continue;

                // default(Version) is null, so the first lower version found is taken, and any
                // higher one found later replaces it.
                if ((prevVersion == default(Version)) || (prevVersion < ver))
                {
                    prevVersion = ver;
                    parent_path = d.FullName;
                };
            };

            if (parent_path == null) return null;

            // parent_path is already a full path, so Path.Combine returns it as is, and the result
            // is that directory plus the same file name.
            return Path.Combine(Path.Combine(Directory.GetParent(fn_path).FullName, parent_path), Path.GetFileName(fn));
        }

        /// <summary>
        /// The loop runs at most twice: after copying an older file over the current one it goes
        /// round once more to read it, and every other path breaks out. An exception is logged and
        /// leaves instance as it stands, which is null if it came before the database was made.
        /// </summary>
        private static void GetRoamingConfiguration()
        {
            instance = null;  // make sure subsequent instance requests fail until we decide otherwise...

            // One above the largest stored ID, or 1 for a new or empty list. Example: stored IDs
            // 1, 4 and 2 leave it at 5.
            int nextID = 1;
            string dbname = "DeviceDatabase";
            DeviceDatabaseConfigurationSection device_database_config = null;
            bool copied = false;
            string config_filename = GetRoamingConfigFilename();
            try
            {
                while (config_filename != null)
                {
                    ExeConfigurationFileMap fileMap = new ExeConfigurationFileMap();
                    fileMap.ExeConfigFilename = config_filename;

                    // Level None with a file map reads exactly the file named in the map.
                    System.Configuration.Configuration config = ConfigurationManager.OpenMappedExeConfiguration(fileMap, ConfigurationUserLevel.None);

                    Debug.log("Configuration file is: " + config.FilePath);

                    // Configuration file has become corrupted or is an older format
                    device_database_config = (DeviceDatabaseConfigurationSection)config.GetSection(dbname);

                    // Saved before the section is checked, so the file exists on disk when it is
                    // created or copied over. Full, because Mono's Modified drops the content of a
                    // section that was only read.
                    config.Save(ConfigurationSaveMode.Full);
                    // The next request for this section is read from disk again.
                    ConfigurationManager.RefreshSection(dbname);

                    // With no section, an older version's file is tried first. Failing that, a new
                    // empty section is added and saved.
                    if (device_database_config == null)
                    {
                        try
                        {
                            Version thisVersion, prevVersion;
                            string oldConfigFilename = GetPreviousRoamingConfigFilename(fileMap.ExeConfigFilename, out thisVersion, out prevVersion);
                            if (oldConfigFilename != null && !copied)
                            {
                                // ok, we have a primary version.  Let's save it to a place that the current version will also
                                // be saved to if it changes....  That way, if we update again, we can repeat this process the next time
                                // time...
                                string newConfigDirectory = Path.GetDirectoryName(fileMap.ExeConfigFilename);
                                // Creates the current version's directory in case it does not
                                // exist yet.
                                if (!Directory.Exists(newConfigDirectory)) Directory.CreateDirectory(newConfigDirectory);
                                // Over the file that the save above has just made; once only,
                                // should the old file lack the section too.
                                File.Copy(oldConfigFilename, fileMap.ExeConfigFilename, true);
                                copied = true;

                                // NOTE: For some reason the v1 version is grossly broken - handling assembly changes differently than
                                //       later versions.  This may actually be due to a 'bug' in a later version of .NET...  The fix is to
                                //       repair the configuration file manually.
                                if ((prevVersion.Major == 1) && (prevVersion.MajorRevision == 0) && (prevVersion.Minor == 0) && (prevVersion.MinorRevision == 0))
                                    ConfigUpdate.ReplaceInFile(
                                        fileMap.ExeConfigFilename,
                                        "TView.DeviceDatabaseConfigurationSection, TViewIP, " +
                                        "Version=2025.09.10.01, Culture=neutral, PublicKeyToken=cb0e10b7555c4b75",
                                        "TView.DeviceDatabaseConfigurationSection, TViewIP");

                                // Goes back to the top of the loop to read the copied file.
                                continue;
                            };
                        }
                        catch (Exception ei)
                        {
                            Debug.log("Unable to open backup config file.  Exception: " + ei.Message);
                            Debug.log(ei.StackTrace);
                            device_database_config = null;
                        };
                        // Reached when there is no older file, it was already copied once, or
                        // reading it threw.
                        if (device_database_config == null)
                        {
                            device_database_config = new DeviceDatabaseConfigurationSection();
                            // Lets the section live in a per-user file and be overridden there.
                            device_database_config.SectionInformation.AllowExeDefinition = ConfigurationAllowExeDefinition.MachineToLocalUser;
                            device_database_config.SectionInformation.AllowOverride = true;

                            // The same short type name that the version 1 repair above writes into
                            // copied files.
                            device_database_config.SectionInformation.Type = "TView.DeviceDatabaseConfigurationSection, TViewIP";
                            config.Sections.Add(dbname, device_database_config);
                            config.Save(ConfigurationSaveMode.Modified);
                            ConfigurationManager.RefreshSection(dbname);
                        };
                    }
                    else
                    {
                        // NOTE: The (unique) serial number can no longer be used as the unique ID, because the same
                        // device (e.g. with a new license imposed) can appear as more than one entry with the same
                        // device name...  Instead a unique ID (e.g. integer incrementing) keeps track of this...
                        for (int i = 0; i < device_database_config.DeviceDatabaseElement.Count; i++)
                            if (device_database_config.DeviceDatabaseElement[i].ID >= nextID)
                                nextID = device_database_config.DeviceDatabaseElement[i].ID + 1;
                    };

                    // From here IsInitialized is true, so setter saves and the Remove calls below
                    // write the file.
                    instance = new DeviceDatabase();
                    // The database uses the collection object from the section, and
                    // SaveConfiguration later copies these same entries back.
                    instance.Devices = device_database_config.DeviceDatabaseElement;
                    instance.NextID = nextID;

                    // remove null names
                    for (int i = 0; i < instance.Devices.Count; i++)
                        if (instance.Devices[i].Name.Length == 0)
                        {
                            // An entry with an empty name is removed, which saves the file and
                            // raises the events. i-- makes the next pass check again the index
                            // that the following entry has moved into.
                            instance.Remove(instance.Devices[i].ID);
                            i--;
                        };

                    // Leaves the loop after a successful load.
                    break;
                };
            }
            catch (ConfigurationErrorsException e)
            {
                Debug.status("Unable to read device database config file");
                Debug.log("Exception error: " + e.Message);
                Debug.log(e.StackTrace);
            }
            catch (Exception e)
            {
                Debug.status("Unable to read device database config file");
                Debug.log("Exception error: " + e.Message);
                Debug.log(e.StackTrace);
            };
        }

        /// <summary>
        /// Reopens the file, replaces the section's contents with the in-memory Devices and saves.
        /// If the file cannot be opened or its section read, the file is deleted and a blank
        /// configuration opened in its place. Errors are logged, not rethrown.
        /// </summary>
        void SaveRoamingConfiguration()
        {
            string dbname = "DeviceDatabase";
            DeviceDatabaseConfigurationSection device_database_config = null;
            try
            {
                ExeConfigurationFileMap fileMap = new ExeConfigurationFileMap();
                fileMap.ExeConfigFilename = GetRoamingConfigFilename();

                System.Configuration.Configuration config;

                // Mono already refuses a file that does not parse when opening it
                try {
                    config = ConfigurationManager.OpenMappedExeConfiguration(fileMap, ConfigurationUserLevel.None);
                    device_database_config = (DeviceDatabaseConfigurationSection)config.GetSection(dbname);
                } catch {
                    File.Delete(fileMap.ExeConfigFilename);
                    device_database_config = null;
                    config = ConfigurationManager.OpenMappedExeConfiguration(fileMap, ConfigurationUserLevel.None);
                };

                config.Save(ConfigurationSaveMode.Modified);
                ConfigurationManager.RefreshSection(dbname);
                if (device_database_config == null)
                {
                    device_database_config = new DeviceDatabaseConfigurationSection();
                    device_database_config.SectionInformation.AllowExeDefinition = ConfigurationAllowExeDefinition.MachineToLocalUser;
                    device_database_config.SectionInformation.AllowOverride = true;
                    device_database_config.SectionInformation.Type = "TView.DeviceDatabaseConfigurationSection, TViewIP";
                    // A new section takes every entry, and these are the live DeviceData objects
                    // themselves.
                    for (int i = 0; i < Devices.Count; i++) device_database_config.DeviceDatabaseElement.Add(Devices[i]);
                    config.Sections.Add(dbname, device_database_config);
                }
                else
                {
                    // An existing section is emptied first, so entries removed from Devices
                    // disappear from the file.
                    device_database_config.DeviceDatabaseElement.Clear();
                    for (int i = 0; i < Devices.Count; i++) device_database_config.DeviceDatabaseElement.Add(Devices[i]);
                };
                config.Save(ConfigurationSaveMode.Modified);
                ConfigurationManager.RefreshSection(dbname);

                Debug.log("Configuration file is: " + config.FilePath);
            }
            catch (ConfigurationErrorsException e)
            {
                Debug.status("Unable to save device database config file");
                Debug.log("Exception error: " + e.Message);
                Debug.log(e.StackTrace);
            }
            catch (Exception e)
            {
                Debug.status("Unable to save device database config file");
                Debug.log("Exception error: " + e.Message);
                Debug.log(e.StackTrace);
            };
        }
    }
}
