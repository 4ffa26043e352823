using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Drawing;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using DeviceStandIn;
using TView.Properties;
using Xunit;
using ZedGraph;

namespace TView.Tests
{
    [Collection("DeviceDatabase")]
    public class DeviceLinkTests : IDisposable
    {
        /// <summary>
        /// The timeout in milliseconds for WaitFor and for each action in Run.
        /// </summary>
        private const int WAIT = 15000;
        private readonly List<StandInDevice> _devices = new List<StandInDevice>();
        private readonly List<int> _added = new List<int>();
        /// <summary>
        /// The original settings are kept so Dispose can write them back.
        /// </summary>
        private readonly StringCollection _scan_list = Settings.Default.PortRangesToScan;
        private readonly int _scan_interval = Settings.Default.DeviceScanInterval;

        public DeviceLinkTests()
        {
            // The list is copied first so the loop does not enumerate the collection it removes
            // from.
            foreach (DeviceData data in DeviceDatabase.Instance.Devices.Cast<DeviceData>().ToList())
                DeviceDatabase.Instance.Remove(data.ID);
            Settings.Default.PortRangesToScan = new StringCollection();
            Settings.Default.DeviceScanInterval = 100;
            DeviceDatabase.Instance.DeviceAdded += DeviceAdded;
        }

        public void Dispose()
        {
            DeviceLinkDatabase.Instance.Stop();
            DeviceDatabase.Instance.DeviceAdded -= DeviceAdded;
            foreach (StandInDevice device in _devices) device.Stop();
            foreach (DeviceData data in DeviceDatabase.Instance.Devices.Cast<DeviceData>().ToList())
                DeviceDatabase.Instance.Remove(data.ID);
            Settings.Default.PortRangesToScan = _scan_list;
            Settings.Default.DeviceScanInterval = _scan_interval;
            // Saving writes the restored values back to the settings file, which the window test
            // also changed.
            Settings.Default.Save();
        }

        private void DeviceAdded(DeviceDatabase sender, int device_data_id)
        {
            // The lock pairs with FirstAdded, which reads the list while polling.
            lock (_added) _added.Add(device_data_id);
        }

        private StandInDevice StandIn(string serial, int port, bool listed)
        {
            var device = new StandInDevice(new StandInOptions { Serial = serial });
            _devices.Add(device);
            port = device.Start(port);
            if (listed) DevicePortRangesToScanDatabase.Instance.Add(new DeviceIPPortRange(new DeviceIPPort("127.0.0.1"), port.ToString()));
            return device;
        }

        private static void WaitFor(Func<bool> condition)
        {
            DateTime end = DateTime.Now.AddMilliseconds(WAIT);
            // Polls every 20 ms; the assertion fails once WAIT has passed.
            while (!condition())
            {
                Assert.True(DateTime.Now < end, "timed out");
                Thread.Sleep(20);
            }
        }

        /// <summary>
        /// The ID of the first device the links added, once it has its link.
        /// </summary>
        private int FirstAdded()
        {
            WaitFor(() =>
            {
                // Both must hold: a device was added, and its link is registered.
                lock (_added) return _added.Count > 0 && DeviceLinkDatabase.Instance.Get(_added[0]) != null;
            });
            return _added[0];
        }

        /// <summary>
        /// A listed stand-in, found and added by the links, named "Lab"; returns its ID.
        /// </summary>
        private int Linked()
        {
            StandIn("SNLAB", 0, true);
            DeviceLinkDatabase.Instance.Start();
            int id = FirstAdded();
            // The name "Lab" shows up in the curve names of the download tests.
            DeviceDatabase.Instance.Get(id).Name = "Lab";
            return id;
        }

        private static ChartData Chart()
        {
            return new ChartData("Chart", 0, 0, 400, 300, true, LegendPos.Bottom, Color.White);
        }

        /// <summary>
        /// Runs the action to its end, and checks that its callback, Started and Complete came.
        /// </summary>
        private static TViewDownloadAction Run(TViewDownloadAction action)
        {
            var events = new List<string>();
            var complete = new ManualResetEvent(false);
            // The handlers filter by action, because the action list is shared by every download.
            TViewDownloadActionList.StartedDelegate started = a => { if (a == action) events.Add("started"); };
            TViewDownloadActionList.CompleteDelegate completed = a => { if (a == action) { events.Add("complete"); complete.Set(); } };
            TViewDownloadActionList.Instance.Started += started;
            TViewDownloadActionList.Instance.Complete += completed;
            // The callback records whether the exception it was passed is the action's own.
            action.BeginExecute((a, e) => events.Add(e == a.Exception ? "callback" : "wrong exception"));
            Assert.True(complete.WaitOne(WAIT));
            TViewDownloadActionList.Instance.Started -= started;
            TViewDownloadActionList.Instance.Complete -= completed;
            // The exact order: started, then the callback, then complete.
            Assert.Equal(new[] { "started", "callback", "complete" }, events);
            // After completion, no download for that device and chart is still in progress.
            Assert.False(TViewDownloadActionList.Instance.DownloadInProgress(action.DeviceDataID, action.Chart));
            return action;
        }

        [Fact]
        public void OnlyTheListedDeviceGetsALinkWhileItAnswers()
        {
            StandInDevice listed = StandIn("SNLISTED", 0, true);
            StandIn("SNOTHER", 0, false);
            DeviceLinkDatabase.Instance.Start();
            int id = FirstAdded();
            // A device found by the links has no name until one is set.
            Assert.Null(DeviceDatabase.Instance.Get(id).Name);
            Assert.Equal("SNLISTED", DeviceDatabase.Instance.Get(id).SerialNumber);
            Assert.Single(DeviceDatabase.Instance.Devices);

            int port = listed.Port;
            listed.Stop();
            // The link is dropped once the device stops answering.
            WaitFor(() => DeviceLinkDatabase.Instance.Get(id) == null);
            // A device-info download without a chart reports "not connected" through Exception
            // rather than throwing.
            TViewDownloadAction action = Run(new TViewDownloadAction(id, null) { DownloadDeviceInfo = true });
            Assert.Contains("not connected", action.Exception.Message);

            // Restarted unlisted on the same port, it is found again because the address is still
            // listed from its first start.
            StandIn("SNLISTED", port, false);
            WaitFor(() => DeviceLinkDatabase.Instance.Get(id) != null);
            // The same device record is reused, so DeviceAdded fired only once.
            Assert.Single(_added);
            Assert.Single(DeviceDatabase.Instance.Devices);
        }

        [Fact]
        public void PortToScanWindowAddsAndRemovesAnAddressThatIsKept()
        {
            PortToScanWindow.OpenWindow();
            var window = Reflect.GetStatic<PortToScanWindow>(typeof(PortToScanWindow), "_instance");
            ListBox list = Reflect.Field<ListBox>(window, "addressListBox");
            Reflect.Field<TextBox>(window, "hostTextBox").Text = "127.0.0.1";
            Reflect.Field<TextBox>(window, "portTextBox").Text = "5123";
            Reflect.Click(window, "addButton_Click");
            Assert.Equal(new[] { "127.0.0.1:5123" }, list.Items.Cast<string>());
            // Reload reads the settings file, so the add button has already saved the address, as
            // "IP host:port".
            Settings.Default.Reload();
            Assert.Equal(new[] { "IP 127.0.0.1:5123" }, Settings.Default.PortRangesToScan.Cast<string>());

            list.SelectedIndex = 0;
            Reflect.Click(window, "removeButton_Click");
            Assert.Empty(list.Items);
            Settings.Default.Reload();
            Assert.Empty(Settings.Default.PortRangesToScan);
            window.Close();
        }

        [Fact]
        public void AllDataOfOnePortGivesACurvePerChannelWithTheDevicesSamples()
        {
            int id = Linked();
            ChartData chart = Chart();
            TViewDownloadAction action = Run(new TViewDownloadAction(id, chart) { DownloadAllData = true, Port = 0 });
            Assert.Null(action.Exception);
            Assert.Equal(new[] { "Lab Sensor 1 Temperature", "Lab Sensor 1 Humidity" }, chart.GetCompleteCurveNames());
            // Only port 0 was asked for, so there is no entry for port 1.
            Assert.Null(action.Curves[1]);

            DeviceSensorInfo sensor = action.SensorInfoList[0];
            List<Curve> curves = chart.GetCurves();
            // The point count equals NumSamples over the whole stored range.
            Assert.Equal(TViewDownloadAction.NumSamples(sensor, sensor.StartTime, sensor.LastTime), curves[0].NumPoints);
            DeviceCom com = DeviceLinkDatabase.Instance.Get(id).DeviceLink.DeviceCom;
            // The same samples are read straight from the device's com object to compare with.
            DeviceSensorData expected = com.DownloadData(null, 0, sensor.StartTime, curves[0].NumPoints);
            for (int channel = 0; channel < 2; channel++)
            {
                Assert.Equal(expected.Times, curves[channel].GetPoints().Select(p => p.Time));
                Assert.Equal(expected.Values.Select(v => v[channel]), curves[channel].GetPoints().Select(p => p.Value));
            }
        }

        [Fact]
        public void ACustomRangeOfAllPortsGivesOnlyTheSamplesInsideIt()
        {
            int id = Linked();
            DeviceSensorInfo sensor = DeviceLinkDatabase.Instance.Get(id).DeviceLink.DownloadSensorInfo()[0];
            // The start lies 100 store periods plus 30 s after the first sample, and the end 10
            // periods later, so ten stored samples, at 101 through 110 periods, fall inside.
            DateTime start = sensor.StartTime.AddSeconds(100 * sensor.StorePeriod + 30);
            DateTime last = start.AddSeconds(10 * sensor.StorePeriod);
            ChartData chart = Chart();
            TViewDownloadAction action = Run(new TViewDownloadAction(id, chart) { DownloadData = true, SelectedStart = start, SelectedLast = last });
            Assert.Null(action.Exception);
            // With no Port set, both ports are downloaded, each with two channels: four curves,
            // and two in each port's Curves entry.
            Assert.Equal(4, chart.CurveCount);
            Assert.Equal(new[] { 2, 2 }, action.Curves.Where(c => c != null).Select(c => c.Count));
            foreach (Curve curve in chart.GetCurves())
            {
                Assert.Equal(10, curve.NumPoints);
                Assert.All(curve.GetPoints(), p => Assert.InRange(p.Time, start, last));
            }
            // the pressure channel, read in inches of water (-0.02 to 0.08), in hectopascals
            Assert.All(chart.GetCurves()[3].GetPoints(), p => Assert.InRange(p.Value, -0.051, 0.2));
        }

        [Fact]
        public void AnAbortEndsALongDownloadAfterItsCurrentBlock()
        {
            int id = Linked();
            ChartData chart = Chart();
            var seen = new List<bool>();
            // This handler runs after each block and aborts during the first one.
            DeviceLinkDatabase.Instance.Get(id).DeviceLink.DownloadBlockComplete += (sender, info, e) =>
            {
                // At that point the download is in progress, and right after the abort it reports
                // as aborted.
                seen.Add(TViewDownloadActionList.Instance.DownloadInProgress(id, chart));
                TViewDownloadActionList.Instance.AbortDownloads(id, chart, true);
                seen.Add(TViewDownloadActionList.Instance.DownloadAborted(id, chart));
            };
            TViewDownloadAction action = Run(new TViewDownloadAction(id, chart) { DownloadAllData = true });
            // An abort is not an error: Aborted is true and Exception stays null.
            Assert.True(action.Aborted);
            Assert.Null(action.Exception);
            Assert.Equal(new[] { true, true }, seen);
            // One block of 100 samples per channel is kept.
            Assert.Equal(new[] { 100, 100 }, chart.GetCurves().Select(c => c.NumPoints));
            Assert.Null(action.Curves[1]);
        }

        [Fact]
        public void TheSamplesOfARangeAreThoseStoredInsideIt()
        {
            DateTime first = new DateTime(2026, 1, 1, 0, 0, 0);
            // 100 samples, one a minute, from minute 0 to minute 99.
            var sensor = new DeviceSensorInfo { StartTime = first, LastTime = first.AddMinutes(99), StorePeriod = 60 };
            Assert.Equal(100, TViewDownloadAction.NumSamples(sensor, first, first.AddMinutes(99)));
            // A range wider than the stored data is clipped to the 100 samples.
            Assert.Equal(100, TViewDownloadAction.NumSamples(sensor, first.AddDays(-1), first.AddDays(1)));
            Assert.Equal(0, TViewDownloadAction.NumSamples(sensor, first.AddHours(-2), first.AddHours(-1)));
            Assert.Equal(0, TViewDownloadAction.NumSamples(sensor, first.AddHours(2), first.AddHours(3)));
            // 30 s to 150 s covers the samples at 60 s and 120 s.
            Assert.Equal(2, TViewDownloadAction.NumSamples(sensor, first.AddSeconds(30), first.AddSeconds(150)));
            // Both ends are inclusive.
            Assert.Equal(2, TViewDownloadAction.NumSamples(sensor, first.AddSeconds(60), first.AddSeconds(120)));
            // 61 s to 119 s falls between two samples.
            Assert.Equal(0, TViewDownloadAction.NumSamples(sensor, first.AddSeconds(61), first.AddSeconds(119)));
            // A reversed range gives no samples.
            Assert.Equal(0, TViewDownloadAction.NumSamples(sensor, first.AddMinutes(2), first.AddMinutes(1)));
        }
    }
}
