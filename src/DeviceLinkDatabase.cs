using System;
using System.Collections.Generic;
using System.Threading;
using TView.Properties;

namespace TView
{
    /// <summary>
    /// Keeps a link to every device that answers at an address of the scan list. A background
    /// thread looks at every address when started and again each DeviceScanInterval: a device
    /// that answers is found in DeviceDatabase or added to it unnamed (which raises DeviceAdded)
    /// and gets a link; an address that no longer answers, or has left the list, loses its link.
    /// </summary>
    public class DeviceLinkDatabase
    {
        private static readonly object syncRoot = new object();
        private static DeviceLinkDatabase instance;

        public static DeviceLinkDatabase Instance
        {
            get
            {
                lock (syncRoot)
                {
                    if (instance == null) instance = new DeviceLinkDatabase();
                    return instance;
                }
            }
        }

        // how long to sleep between two tries for the comm lock
        private const int LOCK_RETRY = 20;
        // how long Stop waits for the thread to end
        private const int STOP_TIMEOUT = 5000;

        // The links by address, guarded by _links itself. Nothing is called out while it is
        // held, because the windows reach Get from the database's events.
        private readonly Dictionary<string, DeviceLinkHandle> _links = new Dictionary<string, DeviceLinkHandle>();
        private Thread _thread;
        private ManualResetEvent _stop;
        private TViewExit.ShutdownCallbackDelegate _shutdown_callback;
        private volatile bool _searched;

        private DeviceLinkDatabase()
        {
        }

        /// <summary>
        /// The link of a stored device, or null when the device is not connected.
        /// </summary>
        public DeviceLinkHandle Get(int device_data_id)
        {
            lock (_links)
            {
                foreach (DeviceLinkHandle handle in _links.Values)
                    if (handle.DeviceData.ID == device_data_id) return handle;
            }
            return null;
        }

        /// <summary>
        /// Whether every address to scan has been looked at since the start: until then, a device
        /// without a link may still be found.
        /// </summary>
        public bool Searched
        {
            get { return _searched; }
        }

        /// <summary>
        /// Starts looking for devices; Stop is called at exit.
        /// </summary>
        public void Start()
        {
            lock (syncRoot)
            {
                if (_thread != null) return;
                _stop = new ManualResetEvent(false);
                ManualResetEvent stop = _stop;
                _thread = new Thread(() => ScanThread(stop));
                _thread.Name = "Device Link Thread";
                _thread.IsBackground = true;
                _thread.Start();
                _shutdown_callback = new TViewExit.ShutdownCallbackDelegate(Stop);
                TViewExit.AddCallback(_shutdown_callback);
            }
        }

        /// <summary>
        /// Stops looking for devices and drops every link.
        /// </summary>
        public void Stop()
        {
            Thread thread;
            lock (syncRoot)
            {
                if (_thread == null) return;
                thread = _thread;
                _thread = null;
                _stop.Set();
                TViewExit.RemoveCallback(_shutdown_callback);
            }
            thread.Join(STOP_TIMEOUT);
            lock (_links)
            {
                _links.Clear();
            }
            _searched = false;
        }

        private void ScanThread(ManualResetEvent stop)
        {
            do
            {
                try
                {
                    Scan(stop);
                }
                catch (Exception e)
                {
                    Debug.log("Looking for devices failed: " + e.Message + Environment.NewLine + e.StackTrace);
                }
                _searched = true;
            }
            while (!stop.WaitOne(Settings.Default.DeviceScanInterval));
        }

        private void Scan(ManualResetEvent stop)
        {
            List<DevicePort> ports = DevicePortRangesToScanDatabase.Instance.GetPorts();
            List<string> addresses = new List<string>();
            foreach (DevicePort port in ports) addresses.Add(port.Address);
            List<string> linked;
            lock (_links)
            {
                linked = new List<string>(_links.Keys);
            }
            foreach (string address in linked)
                if (!addresses.Contains(address)) Drop(address);

            foreach (DevicePort port in ports)
            {
                if (stop.WaitOne(0)) return;
                Look(port, stop);
            }
        }

        /// <summary>
        /// Asks the address who answers there, with a connection of its own, and keeps, makes or
        /// drops the address's link accordingly.
        /// </summary>
        private void Look(DevicePort port, ManualResetEvent stop)
        {
            DeviceCom device_com;
            while (!TViewCommLock.Instance.Lock())
                if (stop.WaitOne(LOCK_RETRY)) return;
            try
            {
                device_com = DeviceComFactory.GetDeviceCom(TViewStreamFactory.GetTViewStream(port));
            }
            catch (Exception)
            {
                Drop(port.Address);
                return;
            }
            finally
            {
                TViewCommLock.Instance.Release();
            }

            // Outside the comm lock: the database's events reach the windows, which may wait on
            // the comm lock themselves.
            DeviceInfo info = device_com.DeviceInfo;
            DeviceData data = DeviceDatabase.Instance.Get(info, true);
            if (data == null)
            {
                data = new DeviceData(-1, info);
                data.DevicePort = port;
                try
                {
                    DeviceDatabase.Instance.Add(data);
                }
                catch (Exception e)
                {
                    Debug.log("Unable to add the device " + info.SerialNumber + " found at " + port.Address + ": " + e.Message);
                    return;
                }
            }

            lock (_links)
            {
                DeviceLinkHandle handle;
                if (_links.TryGetValue(port.Address, out handle) && handle.DeviceData == data) return;
                _links[port.Address] = new DeviceLinkHandle(data, new DeviceLink(data, device_com));
            }
            Debug.status("Connected to the device " + info.SerialNumber + " at " + port.Address);
        }

        private void Drop(string address)
        {
            lock (_links)
            {
                if (!_links.Remove(address)) return;
            }
            Debug.status("Lost the connection to the device at " + address);
        }
    }
}
