using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using DeviceStandIn;
using TView.Properties;
using Xunit;

namespace TView.Tests
{
    /// <summary>
    /// Stand-ins that the device links find at addresses of the scan list, with an empty device
    /// database and a short scan interval; everything is put back on Dispose.
    /// The test's windows run on one thread with a message loop, as the program's run on its main
    /// thread: when a second thread runs one, Mono's X11 driver can take the event that a chart's
    /// scrolling waits for, and the test hangs.
    /// </summary>
    public sealed class LinkedStandIns : IDisposable
    {
        public const int WAIT = 15000;
        private readonly List<StandInDevice> _devices = new List<StandInDevice>();
        private readonly StringCollection _scan_list = Settings.Default.PortRangesToScan;
        private readonly int _scan_interval = Settings.Default.DeviceScanInterval;
        private readonly int _reading_interval = Settings.Default.CurrentReadingInterval;
        private readonly Thread _ui;
        private Host _host;

        /// <summary>The UI thread's main form: it stays hidden, and closing it ends the thread.</summary>
        private sealed class Host : Form
        {
            protected override void SetVisibleCore(bool value)
            {
                if (!IsHandleCreated) CreateHandle();
                base.SetVisibleCore(false);
            }
        }

        public LinkedStandIns()
        {
            var ready = new ManualResetEvent(false);
            _ui = new Thread(() =>
            {
                _host = new Host();
                IntPtr handle = _host.Handle;
                ready.Set();
                Application.Run(_host);
            });
            _ui.SetApartmentState(ApartmentState.STA);
            _ui.Start();
            ready.WaitOne();
            Clear();
            Settings.Default.PortRangesToScan = new StringCollection();
            Settings.Default.DeviceScanInterval = 100;
            Settings.Default.CurrentReadingInterval = 200;
        }

        public void Dispose()
        {
            DeviceLinkDatabase.Instance.Stop();
            foreach (StandInDevice device in _devices) device.Stop();
            Clear();
            OnUi(() => { _host.Close(); return true; });
            _ui.Join(WAIT);
            Settings.Default.PortRangesToScan = _scan_list;
            Settings.Default.DeviceScanInterval = _scan_interval;
            Settings.Default.CurrentReadingInterval = _reading_interval;
            Settings.Default.Save();
        }

        public T OnUi<T>(Func<T> f) => (T)_host.Invoke(f);

        private static void Clear()
        {
            foreach (DeviceData data in DeviceDatabase.Instance.Devices.Cast<DeviceData>().ToList())
                DeviceDatabase.Instance.Remove(data.ID);
        }

        /// <summary>
        /// Starts a listed stand-in, waits for the links to add it, names it unless the name is
        /// null; returns its ID.
        /// </summary>
        public int Linked(StandInOptions options, string name, out StandInDevice device)
        {
            device = new StandInDevice(options);
            _devices.Add(device);
            int port = device.Start(0);
            DevicePortRangesToScanDatabase.Instance.Add(new DeviceIPPortRange(new DeviceIPPort("127.0.0.1"), port.ToString()));
            DeviceLinkDatabase.Instance.Start();
            DeviceData data = null;
            WaitFor(() => (data = DeviceDatabase.Instance.Devices.Cast<DeviceData>().FirstOrDefault(d => d.SerialNumber == options.Serial)) != null
                && DeviceLinkDatabase.Instance.Get(data.ID) != null);
            if (name != null) data.Name = name;
            return data.ID;
        }

        public static void WaitFor(Func<bool> condition)
        {
            DateTime end = DateTime.Now.AddMilliseconds(WAIT);
            while (!condition())
            {
                Assert.True(DateTime.Now < end, "timed out");
                Thread.Sleep(20);
            }
        }
    }
}
