using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using DeviceStandIn;
using TView.Properties;
using Xunit;
using ZedGraph;

namespace TView.Tests
{
    [Collection("DeviceDatabase")]
    public class DownloadDatabaseTests : IDisposable
    {
        /// <summary>
        /// A new folder for each test instance keeps the schedule files of different tests apart.
        /// </summary>
        private readonly string _dir = Path.Combine(Path.GetTempPath(), "backups" + Guid.NewGuid().ToString("N"));

        public DownloadDatabaseTests()
        {
            Directory.CreateDirectory(_dir);
            Reload();
            foreach (DeviceData data in DeviceDatabase.Instance.Devices.Cast<DeviceData>().ToList())
                DeviceDatabase.Instance.Remove(data.ID);
            // Schedules still on file after the devices are gone are also removed, one ID at a
            // time.
            foreach (int id in Ids()) DownloadDatabase.Instance.Remove(id);
        }

        public void Dispose()
        {
            Detach();
            Directory.Delete(_dir, true);
        }

        /// <summary>
        /// Stops the loaded database's readers and unhooks it from the device database, so that it
        /// no longer saves; the next use loads the file again.
        /// </summary>
        private static void Detach()
        {
            var old = Reflect.GetStatic<DownloadDatabase>(typeof(DownloadDatabase), "instance");
            if (old == null) return;
            // CreateDelegate with the same instance and handler method gives a delegate equal to
            // the subscribed one, which lets -= find and remove it.
            MethodInfo handler = typeof(DownloadDatabase).GetMethod("DeviceRemoving", BindingFlags.Instance | BindingFlags.NonPublic);
            DeviceDatabase.Instance.DeviceRemoving -= (DeviceDatabase.DeviceRemovedEventHandler)Delegate.CreateDelegate(typeof(DeviceDatabase.DeviceRemovedEventHandler), old, handler);
            old.Close();
            Reflect.SetStatic(typeof(DownloadDatabase), "instance", null);
        }

        private static void Reload()
        {
            Detach();
            DownloadDatabase.Instantiate();
        }

        /// <summary>
        /// Returns the IDs of all loaded schedules, in the database's own order.
        /// </summary>
        private static List<int> Ids()
        {
            return DownloadDatabase.Instance.Schedules.Cast<DownloadSchedule>().Select(s => s.ID).ToList();
        }

        private static int NamedDevice(string name, string serial)
        {
            DeviceData data = DeviceDatabase.Instance.Add(new DeviceInfo { DeviceType = DeviceType.TV2N, SerialNumber = serial }, new DeviceIPPort("127.0.0.1", "1"));
            data.Name = name;
            return data.ID;
        }

        /// <summary>
        /// Builds, without adding it, an annual schedule for the device, with files under the test
        /// folder at the given base name and one port element for each port number.
        /// </summary>
        private DownloadSchedule Schedule(int device_id, string name, params int[] ports)
        {
            var schedule = new DownloadSchedule { DeviceDataID = device_id, FilenameBase = Path.Combine(_dir, name), NewFileFrequency = DownloadSchedule.NewFileFrequencyEnum.ANNUALLY, Ports = new PortCollection() };
            foreach (int port in ports) schedule.Ports.Add(new PortConfigurationElement(port));
            return schedule;
        }

        private static int[] Ports(DownloadSchedule schedule)
        {
            return schedule.Ports.Cast<PortConfigurationElement>().Select(p => p.Port).ToArray();
        }

        private static void WaitFor(Func<bool> condition)
        {
            // Polls every 50 ms and fails with "timed out" once 15 seconds pass without the
            // condition holding.
            DateTime end = DateTime.Now.AddSeconds(15);
            while (!condition())
            {
                Assert.True(DateTime.Now < end, "timed out");
                Thread.Sleep(50);
            }
        }

        [Fact]
        public void AScheduleMadeEditedAndRemovedInTheWindowsIsKept()
        {
            int lab = NamedDevice("Lab", "S1");
            var window = new DownloadScheduleWindow(DownloadDatabase.Instance, -1);
            window.setDevice(lab);
            // OK with a device chosen but no sensors or file path adds nothing.
            Reflect.Click(window, "okButton_Click");
            Assert.Empty(Ids());
            window.selectAllSensors();
            window.setFilePath(Path.Combine(_dir, "lab"));
            // The combo box index follows the enum's numeric values.
            Reflect.Field<ComboBox>(window, "frequencyComboBox").SelectedIndex = (int)DownloadSchedule.NewFileFrequencyEnum.SEMI_ANNUALLY;
            Reflect.Click(window, "okButton_Click");
            // twice: the first load saves the file again
            Reload();
            Reload();
            DownloadSchedule stored = DownloadDatabase.Instance.Schedules.Cast<DownloadSchedule>().Single();
            Assert.Equal(lab, stored.DeviceDataID);
            // Ports are stored zero-based, and the manager's list shows them one-based, as "1, 2,
            // 3, 4".
            Assert.Equal(new[] { 0, 1, 2, 3 }, Ports(stored));

            var manager = new DownloadScheduleManager();
            manager.Visible = true;
            ListView list = Reflect.Field<ListView>(manager, "scheduleListView");
            Assert.Equal(new[] { "Lab", "1, 2, 3, 4", Path.Combine(_dir, "lab"), "Semi-annually" }, list.Items[0].SubItems.Cast<ListViewItem.ListViewSubItem>().Select(s => s.Text));
            list.Items[0].Selected = true;
            // Edit opens a schedule window that the manager keeps in a private field. Unticking
            // the first sensor and clicking OK drops port 0, keeps the frequency and re-enables
            // the manager.
            Reflect.Click(manager, "editButton_Click");
            var edit = Reflect.Field<DownloadScheduleWindow>(manager, "_schedule_window");
            Reflect.Field<CheckBox[]>(edit, "sensorCheckBox")[0].Checked = false;
            Reflect.Click(edit, "okButton_Click");
            Assert.True(manager.Enabled);
            Reload();
            stored = DownloadDatabase.Instance.Schedules.Cast<DownloadSchedule>().Single();
            Assert.Equal(new[] { 1, 2, 3 }, Ports(stored));
            Assert.Equal(DownloadSchedule.NewFileFrequencyEnum.SEMI_ANNUALLY, stored.NewFileFrequency);

            list.Items[0].Selected = true;
            // Removing the selected schedule clears the list at once, and after a reload the
            // database too.
            Reflect.Click(manager, "removeButton_Click");
            Assert.Empty(list.Items);
            manager.Close();
            Reload();
            Assert.Empty(Ids());
        }

        [Fact]
        public void TheBackupFileAppearsGrowsWithTheDevicesSamplesAndIsSigned()
        {
            int interval = Settings.Default.CurrentReadingInterval;
            int cache_timeout = Settings.Default.InfoCacheTimeout;
            StringCollection scan_list = Settings.Default.PortRangesToScan;
            int scan_interval = Settings.Default.DeviceScanInterval;
            string user = Settings.Default.UserName, pass = Settings.Default.UserPassword;
            var device = new StandInDevice(new StandInOptions { Serial = "SNBACKUP", Store = 1 });
            try
            {
                // the sensors' last sample times, which the backups go by, are not kept for long
                Settings.Default.InfoCacheTimeout = 100;
                Settings.Default.CurrentReadingInterval = 200;
                Settings.Default.PortRangesToScan = new StringCollection();
                Settings.Default.DeviceScanInterval = 100;
                DevicePortRangesToScanDatabase.Instance.Add(new DeviceIPPortRange(new DeviceIPPort("127.0.0.1"), device.Start(0).ToString()));
                DeviceLinkDatabase.Instance.Start();
                // Waits until scanning has registered exactly one device and the link database
                // holds a link for it.
                WaitFor(() => DeviceDatabase.Instance.Devices.Count == 1 && DeviceLinkDatabase.Instance.Get(DeviceDatabase.Instance.Devices[0].ID) != null);
                int id = DeviceDatabase.Instance.Devices[0].ID;
                DeviceDatabase.Instance.Get(id).Name = "Lab";
                // The user name and password entered here are the same ones later passed to
                // txv.read to open the backup.
                UserInfo.Instance.Visible = true;
                Reflect.Field<TextBox>(UserInfo.Instance, "userTextBox").Text = "ann";
                Reflect.Field<TextBox>(UserInfo.Instance, "passTextBox").Text = "pw";
                Reflect.Click(UserInfo.Instance, "okButton_Click");

                DownloadSchedule schedule = Schedule(id, "lab", 0, 1);
                DownloadDatabase.Instance.Add(schedule);
                // Filename gives the file the reader writes for the current period of this annual
                // schedule.
                string file = CurrentReadingThread.Filename(schedule, DateTime.Now);
                ChartData chart = null;
                // Reads the file into a new chart on each call. It returns -1 while there is no
                // file or the read reports problems, and otherwise the point count of the first
                // curve.
                Func<int> points = () =>
                {
                    chart = new ChartData("", 0, 0, 400, 300, false, LegendPos.Bottom, Color.White);
                    try
                    {
                        // txv.read returns a collection of problems, and any entry in it makes the
                        // file count as unread here.
                        if (!File.Exists(file) || txv.read(chart, file, "ann", "pw").Count > 0) return -1;
                        return chart.GetCurves()[0].NumPoints;
                    }
                    // a file read while it is written can be empty, which is no chart file
                    catch (Exception e) when (e is IOException || e is FormatException)
                    {
                        return -1;
                    }
                };
                WaitFor(() => points() > 0);
                int first = points();
                Assert.True(chart.IsFileSigned && chart.IsSignatureValid && chart.IsFileEncrypted);
                // Each curve is named from the device name, "Sensor" with the one-based port, and
                // the channel type, with two channels each for ports 0 and 1.
                Assert.Equal(new[] { "Lab Sensor 1 Temperature", "Lab Sensor 1 Humidity", "Lab Sensor 2 Temperature", "Lab Sensor 2 Pressure" }, chart.GetCompleteCurveNames());
                // Waiting for more points than the first read proves the file keeps growing.
                WaitFor(() => points() > first);
                DeviceSensorInfo sensor = DeviceLinkDatabase.Instance.Get(id).DeviceLink.DownloadSensorInfo()[0];
                // The newest stored point lies within 3 seconds before the sensor's last sample
                // time, as the device reports it now.
                Assert.InRange(chart.GetCurves()[0].GetPoints().Last().Time, sensor.LastTime.AddSeconds(-3), sensor.LastTime);
            }
            finally
            {
                Detach();
                DeviceLinkDatabase.Instance.Stop();
                device.Stop();
                foreach (DeviceData data in DeviceDatabase.Instance.Devices.Cast<DeviceData>().ToList())
                    DeviceDatabase.Instance.Remove(data.ID);
                Settings.Default.CurrentReadingInterval = interval;
                Settings.Default.InfoCacheTimeout = cache_timeout;
                Settings.Default.PortRangesToScan = scan_list;
                Settings.Default.DeviceScanInterval = scan_interval;
                Settings.Default.UserName = user;
                Settings.Default.UserPassword = pass;
                Settings.Default.Save();
            }
        }

        [Fact]
        public void AddRemoveAndModifyRules()
        {
            int lab = NamedDevice("Lab", "S1");
            DownloadDatabase database = DownloadDatabase.Instance;
            var events = new List<string>();
            database.ScheduleAdded += (sender, id) => events.Add("added " + id);
            database.ScheduleRemoving += (sender, id) => events.Add("removing " + id + " " + (sender.Get(id) != null));
            database.ScheduleRemoved += (sender, id) => events.Add("removed " + id + " " + (sender.Get(id) != null));
            int a = database.Add(Schedule(lab, "a", 0));
            int b = database.Add(Schedule(lab, "b", 0));
            // IDs are handed out one after another.
            Assert.Equal(a + 1, b);
            database.Remove(a);
            database.Remove(b + 10);
            // ScheduleRemoving fires while the schedule can still be fetched, and ScheduleRemoved
            // fires once it is gone. An ID that was never added raises both events, with nothing
            // to fetch either time.
            Assert.Equal(new[] { "added " + a, "added " + b, "removing " + a + " True", "removed " + a + " False", "removing " + (b + 10) + " False", "removed " + (b + 10) + " False" }, events);

            DownloadSchedule other = Schedule(lab, "c", 2);
            other.ID = b + 10;
            // Modify throws for an ID that is not in the database.
            Assert.Throws<Exception>(() => database.Modify(other));
            DownloadSchedule changed = database.Get(b);
            changed.FilenameBase = Path.Combine(_dir, "c");
            changed.Ports = other.Ports;
            // a schedule whose reader could not be built is kept without one, and still takes changes
            List<CurrentReadingThread> readers = Reflect.Field<List<CurrentReadingThread>>(database, "Threads");
            // The first schedule's reader is aborted and its slot set to null before Modify runs.
            readers[0].AbortDownloading();
            readers[0] = null;
            database.Modify(changed);
            Reload();
            DownloadSchedule stored = DownloadDatabase.Instance.Get(b);
            Assert.Equal(new[] { b }, Ids());
            Assert.Equal(Path.Combine(_dir, "c"), stored.FilenameBase);
            Assert.Equal(new[] { 2 }, Ports(stored));
            // After a reload, Add gives one past the highest ID kept, here b + 1.
            Assert.Equal(b + 1, DownloadDatabase.Instance.Add(Schedule(lab, "d", 0)));
        }

        [Fact]
        public void DeletingADeviceRemovesItsSchedules()
        {
            int lab = NamedDevice("Lab", "S1");
            int shed = NamedDevice("Shed", "S2");
            DownloadDatabase.Instance.Add(Schedule(lab, "a", 0));
            DownloadDatabase.Instance.Add(Schedule(lab, "b", 1));
            int kept = DownloadDatabase.Instance.Add(Schedule(shed, "c", 0));
            // Removing the device drops both of its schedules through the database's
            // DeviceRemoving handler, and the removal survives a reload.
            DeviceDatabase.Instance.Remove(lab);
            Assert.Equal(new[] { kept }, Ids());
            Reload();
            Assert.Equal(new[] { kept }, Ids());
        }

        [Fact]
        public void ACorruptConfigIsBackedUpAndReplacedOnce()
        {
            DownloadDatabase.Instance.Add(Schedule(NamedDevice("Lab", "S1"), "a", 0));
            string filename = (string)typeof(DownloadDatabase).GetMethod("GetRoamingConfigFilename", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, null);
            File.WriteAllText(filename, "<configuration><DownloadDatabase>");
            var messages = new List<Message>();
            MessageQueue.SetReceiver(m => { });
            MessageQueue.SetReceiver(messages.Add);
            Reload();
            Assert.Empty(Ids());
            Reload();
            // The corrupt file is reported once. The first load backs it up and writes an empty
            // configuration, so the second load finds nothing to report.
            Assert.Single(messages);
            Assert.Contains("<configuration><DownloadDatabase>", File.ReadAllText(filename + ".bak"));
            File.Delete(filename + ".bak");
        }

        [Fact]
        public void TheFirstStartOfANewVersionTakesThePreviousVersionsSchedules()
        {
            int id = DownloadDatabase.Instance.Add(Schedule(NamedDevice("Lab", "S1"), "a", 0));
            string filename = (string)typeof(DownloadDatabase).GetMethod("GetRoamingConfigFilename", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, null);
            string previous = Path.Combine(Path.GetDirectoryName(Path.GetDirectoryName(filename)), "0.0.0.1");
            Directory.CreateDirectory(previous);
            try
            {
                // With the current file moved into the older folder, the load finds no file of its
                // own and takes the older version's schedules.
                File.Move(filename, Path.Combine(previous, Path.GetFileName(filename)));
                Reload();
                Assert.Equal(new[] { id }, Ids());
            }
            finally
            {
                Directory.Delete(previous, true);
            }
        }

        [Fact]
        public void EachFrequencyNamesItsPeriodsFile()
        {
            // The base name's ".txv" is dropped, and "_" with the period is added before the
            // extension. 3 July 2026 falls in H2, and 30 June (three days earlier) falls in H1.
            DownloadSchedule schedule = Schedule(1, "lab.txv");
            string path = Path.Combine(_dir, "lab_");
            DateTime july = new DateTime(2026, 7, 3, 13, 0, 0);
            schedule.NewFileFrequency = DownloadSchedule.NewFileFrequencyEnum.DAILY;
            Assert.Equal(path + "2026-07-03.txv", CurrentReadingThread.Filename(schedule, july));
            schedule.NewFileFrequency = DownloadSchedule.NewFileFrequencyEnum.MONTHLY;
            Assert.Equal(path + "2026-07.txv", CurrentReadingThread.Filename(schedule, july));
            schedule.NewFileFrequency = DownloadSchedule.NewFileFrequencyEnum.SEMI_ANNUALLY;
            Assert.Equal(path + "2026-H2.txv", CurrentReadingThread.Filename(schedule, july));
            Assert.Equal(path + "2026-H1.txv", CurrentReadingThread.Filename(schedule, july.AddDays(-3)));
            schedule.NewFileFrequency = DownloadSchedule.NewFileFrequencyEnum.ANNUALLY;
            Assert.Equal(path + "2026.txv", CurrentReadingThread.Filename(schedule, july));
        }
    }
}
