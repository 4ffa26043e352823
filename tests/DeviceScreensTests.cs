using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using DeviceStandIn;
using Xunit;

namespace TView.Tests
{
    [Collection("DeviceDatabase")]
    public class DeviceScreensTests : IDisposable
    {
        private readonly StandInDevice _device;
        private readonly int _port;

        public DeviceScreensTests()
        {
            // The list is copied with ToList first, so the loop does not enumerate the collection
            // it removes from.
            foreach (DeviceData data in DeviceDatabase.Instance.Devices.Cast<DeviceData>().ToList())
                DeviceDatabase.Instance.Remove(data.ID);
            _device = new StandInDevice(new StandInOptions { Serial = "SN" + new Random().Next(100000) });
            _port = _device.Start(0);
        }

        public void Dispose()
        {
            _device.Stop();
        }

        private TViewRegistrationForm Connect()
        {
            var form = new TViewRegistrationForm();
            Reflect.Field<TextBox>(form, "ipAddressTextBox").Text = "127.0.0.1";
            Reflect.Field<TextBox>(form, "ipPortTextBox").Text = _port.ToString();
            Reflect.Click(form, "connectButton_Click");
            return form;
        }

        private DeviceData Register(string location, string port1_name)
        {
            TViewRegistrationForm form = Connect();
            Assert.Equal("TV2N", Reflect.Field<Label>(form, "deviceTypeLabel").Text);
            Assert.Equal("127.0.0.1:" + _port, Reflect.Field<Label>(form, "addressLabel").Text);
            Assert.True(Reflect.Field<TextBox>(form, "port1SensorName").Enabled);
            Assert.False(Reflect.Field<TextBox>(form, "port3SensorName").Enabled);
            Reflect.Field<TextBox>(form, "deviceName").Text = location;
            Reflect.Field<TextBox>(form, "port1SensorName").Text = port1_name;
            Reflect.Click(form, "okButton_Click");
            // The stored record is looked up by the location typed in, which the OK handler saves
            // as the device name.
            return DeviceDatabase.Instance.GetByDeviceName(location);
        }

        private static void Reload()
        {
            // Clearing the private static instance makes Instantiate build a new database from the
            // saved configuration rather than reuse the one in memory.
            Reflect.SetStatic(typeof(DeviceDatabase), "instance", null);
            DeviceDatabase.Instantiate();
        }

        [Fact]
        public void RegisteringStoresTheDeviceItsAddressAndRenamesItsSensor()
        {
            DeviceData data = Register("Lab", "Cold room");
            Assert.Equal("Cold room", _device.GetSensorName(1));
            Assert.Equal("127.0.0.1:" + _port, data.DevicePort.Address);
            // Registering also adds the device's address, prefixed with "IP ", to the list of port
            // ranges to scan.
            Assert.Contains("IP 127.0.0.1:" + _port, Properties.Settings.Default.PortRangesToScan.Cast<string>());
            Reload();
            Assert.Equal("Cold room", DeviceDatabase.Instance.GetByDeviceName("Lab").Port1SensorName);
        }

        [Fact]
        public void OkWaitsForALocationAfterConnect()
        {
            TViewRegistrationForm form = Connect();
            Button ok = Reflect.Field<Button>(form, "okButton");
            // After a connect, OK stays disabled until a location is typed in.
            Assert.False(ok.Enabled);
            Reflect.Field<TextBox>(form, "deviceName").Text = "Lab";
            Assert.True(ok.Enabled);
        }

        [Fact]
        public void APortWithALetterFailsWhereTheFormCatchesIt()
        {
            // as IPErrors makes the stream, then asks the device inside its try (whose box is modal)
            TViewStream stream = TViewStreamFactory.GetTViewStream(new DeviceIPPort("127.0.0.1", "52O1"));
            // The stream is built without error for the bad port. The failure only comes when the
            // factory asks the device for its info.
            Assert.ThrowsAny<Exception>(() => DeviceComFactory.GetDeviceCom(stream));
        }

        [Fact]
        public void ManagerShowsActiveThenInactiveAndEditRenamesOnTheDevice()
        {
            DeviceData data = Register("Store", "");
            var manager = new TV2ManagerWindow();
            Reflect.Click(manager, "TV2ManagerWindow_Load");
            DataGridView grid = Reflect.Field<DataGridView>(manager, "deviceGrid");
            // Column 3 of the grid holds the device's status.
            Assert.Equal("ACTIVE", grid.Rows[0].Cells[3].Value);

            var editor = new DeviceManagerWindow(data);
            Reflect.Field<TextBox>(editor, "port2SensorName").Text = "Freezer";
            Reflect.Field<TextBox>(editor, "alertEmail").Text = "ops@example.com";
            Reflect.Click(editor, "okButton_Click");
            // OK on the editor writes the new sensor name to the device and stores the alert
            // address in the database. A later Cancel changes neither.
            Assert.False(editor.wasCancelled());
            Assert.Equal("Freezer", _device.GetSensorName(2));
            Assert.Equal("ops@example.com", DeviceDatabase.Instance.Get(data.ID).AlertEmailAddress);

            editor = new DeviceManagerWindow(data);
            Reflect.Field<TextBox>(editor, "port2SensorName").Text = "Other";
            Reflect.Click(editor, "cancelButton_Click");
            Assert.True(editor.wasCancelled());
            Assert.Equal("Freezer", _device.GetSensorName(2));

            _device.Stop();
            // EDIT of a device that went after the refresh refreshes the grid
            Reflect.Click(manager, "editButton_Click");
            Assert.Equal("INACTIVE", grid.Rows[0].Cells[3].Value);
            Reflect.Call(manager, "UpdateDeviceGrid");
            Assert.Equal("INACTIVE", grid.Rows[0].Cells[3].Value);
        }

        [Fact]
        public void EditAndDeleteWithNoDeviceRegisteredDoNothing()
        {
            var manager = new TV2ManagerWindow();
            Reflect.Click(manager, "TV2ManagerWindow_Load");
            Reflect.Click(manager, "editButton_Click");
            Reflect.Click(manager, "deleteButton_Click");
        }

        /// <summary>
        /// Lock returns whether the lock was taken. It is released at once, so the check leaves a
        /// free lock free.
        /// </summary>
        private static void AssertCommLockFree()
        {
            bool free = TViewCommLock.Instance.Lock();
            TViewCommLock.Instance.Release();
            Assert.True(free);
        }

        [Fact]
        public void AConnectOrAnEditorThatFailsPartWayLeavesTheCommLockFree()
        {
            // the device says who it is, then fails to list its sensors
            var replies = new Dictionary<char, string> { { 'I', ScriptedDevice.DeviceInfo("10.2.4", 4) } };
            // The scripted device answers only the 'I' request, so the connect handler gets the
            // device info but throws when it asks for the sensor listing.
            using (var device = new ScriptedDevice(replies))
            {
                var form = new TViewRegistrationForm();
                Reflect.Field<TextBox>(form, "ipAddressTextBox").Text = "127.0.0.1";
                Reflect.Field<TextBox>(form, "ipPortTextBox").Text = device.Port.ToString();
                Assert.ThrowsAny<Exception>(() => Reflect.Click(form, "connectButton_Click"));
                AssertCommLockFree();
            }

            DeviceData data = Register("Store", "");
            _device.Stop();
            Assert.ThrowsAny<Exception>(() => new DeviceManagerWindow(data));
            AssertCommLockFree();
        }

        [Fact]
        public void SensorNamesAreWrittenToTheDeviceOnlyUnderTheCommLock()
        {
            // Holds the comm lock while the OK click runs on a pool thread. For 500 ms the
            // device's name for the port must not change; only after Release, and once the click
            // finishes within LinkedStandIns.WAIT, does the new name show. The finally releases
            // the lock even if the first check fails, so the click is never left blocked.
            void WaitsForTheLock(Action ok, int port, string name)
            {
                Assert.True(TViewCommLock.Instance.Lock());
                Task click;
                try
                {
                    click = Task.Run(ok);
                    Thread.Sleep(500);
                    Assert.NotEqual(name, _device.GetSensorName(port));
                }
                finally
                {
                    TViewCommLock.Instance.Release();
                }
                Assert.True(click.Wait(LinkedStandIns.WAIT));
                Assert.Equal(name, _device.GetSensorName(port));
            }

            TViewRegistrationForm form = Connect();
            Reflect.Field<TextBox>(form, "deviceName").Text = "Store";
            Reflect.Field<TextBox>(form, "port1SensorName").Text = "Cold room";
            WaitsForTheLock(() => Reflect.Click(form, "okButton_Click"), 1, "Cold room");

            var editor = new DeviceManagerWindow(DeviceDatabase.Instance.GetByDeviceName("Store"));
            Reflect.Field<TextBox>(editor, "port2SensorName").Text = "Freezer";
            WaitsForTheLock(() => Reflect.Click(editor, "okButton_Click"), 2, "Freezer");
        }

        [Fact]
        public void DatabaseRules()
        {
            DeviceData first = Register("Lab", "");
            var info = new DeviceInfo { DeviceType = DeviceType.TV2, SerialNumber = first.SerialNumber };
            // Adding a device whose serial is already stored returns the existing record, even
            // with a different type and port, so the database still holds one device.
            Assert.Equal(first.ID, DeviceDatabase.Instance.Add(info, new DeviceIPPort("127.0.0.1", "1")).ID);
            Assert.Single(DeviceDatabase.Instance.Devices);

            DeviceData second = DeviceDatabase.Instance.Add(new DeviceInfo { DeviceType = DeviceType.TV2N, SerialNumber = "OTHER" }, new DeviceIPPort("127.0.0.1", "2"));
            second.Name = "Shed";
            second.Port2SensorName = "default";
            Reload();
            // After a reload, the next ID is one past the highest stored ID.
            Assert.Equal(second.ID + 1, DeviceDatabase.Instance.NextID);
            // A port name of "default" counts as no name, so SensorName falls back to "Port 2".
            Assert.Equal("Port 2", DeviceDatabase.Instance.SensorName(second.ID, 2));
            var sensor = new DeviceSensorInfo();
            sensor.Channels.Add(new DeviceSensorChannelInfo { ChannelType = DeviceChannelType.DEVICE_CHANNEL_TYPE_HUMIDITY });
            // A curve name joins the device name, then either the sensor's own name or "Sensor"
            // with the one-based port number (index 2 gives "Sensor 3"), then the channel type.
            Assert.Equal("Shed Sensor 3 Humidity", DeviceDatabase.Instance.CurveName(second.ID, sensor, 2, 0));
            sensor.SensorName = "Roof";
            Assert.Equal("Shed Roof Humidity", DeviceDatabase.Instance.CurveName(second.ID, sensor, 2, 0));

            DeviceDatabase.Instance.Remove(first.ID);
            Reload();
            Assert.Null(DeviceDatabase.Instance.Get(first.ID));
            Assert.NotNull(DeviceDatabase.Instance.Get(second.ID));
        }

        [Fact]
        public void CorruptConfigIsBackedUpAndReplacedByAnEmptyOne()
        {
            Register("Lab", "");
            string filename = (string)typeof(DeviceDatabase).GetMethod("GetRoamingConfigFilename", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).Invoke(null, null);
            File.WriteAllText(filename, "<configuration><DeviceDatabase>");
            var messages = new List<Message>();
            MessageQueue.SetReceiver(m => { });
            MessageQueue.SetReceiver(messages.Add);
            Reload();
            // The corrupt file gives one message, an empty database and a .bak copy of the bad
            // text. Once the backup is deleted, a second load still finds an empty database, so an
            // empty configuration was written in place of the corrupt one.
            Assert.Single(messages);
            Assert.Empty(DeviceDatabase.Instance.Devices);
            Assert.Contains("<configuration><DeviceDatabase>", File.ReadAllText(filename + ".bak"));
            File.Delete(filename + ".bak");
            Reload();
            Assert.Empty(DeviceDatabase.Instance.Devices);
        }

        [Theory]
        [InlineData("10.2.4", true)]
        [InlineData("5.1.12", true)]
        [InlineData("5.1.11", false)]
        [InlineData("5.0.3-T", true)]
        [InlineData("4.9.20", false)]
        [InlineData("x.1.1", false)]
        public void FirmwareThatNamesSensors(string version, bool named)
        {
            // The registration form accepts 5.1.12 and above, and also "-T" builds such as
            // 5.0.3-T. The manager window accepts the same versions except any "-T" build. Both
            // refuse 5.1.11, 4.9.20 and x.1.1, whose first part is not a number.
            Assert.Equal(named, new TViewRegistrationForm().isNewFirmware(version));
            Assert.Equal(named && !version.Contains("-T"), new DeviceManagerWindow().isNewFirmware(version));
        }
    }
}
