using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using DeviceStandIn;
using Xunit;

namespace TView.Tests
{
    public class DeviceProtocolTests
    {
        /// <summary>
        /// Builds the connection the way the application does. The stream factory opens the
        /// loopback port, and DeviceComFactory picks the protocol class, which these tests cast to
        /// DeviceComVersion2.
        /// </summary>
        private static DeviceComVersion2 Connect(StandInDevice device, int port)
        {
            return (DeviceComVersion2)DeviceComFactory.GetDeviceCom(TViewStreamFactory.GetTViewStream(new DeviceIPPort("127.0.0.1", port.ToString())));
        }

        private static (StandInDevice, DeviceComVersion2) StandIn(string firmware = "10.2.4", string battery = "OK")
        {
            var device = new StandInDevice(new StandInOptions { Firmware = firmware, Battery = battery, Serial = "SN77" });
            return (device, Connect(device, device.Start(0)));
        }

        [Fact]
        public void FactoryReturnsTheDevicesInfo()
        {
            var (device, com) = StandIn("9.1.0");
            Assert.Equal("SN77", com.DeviceInfo.SerialNumber);
            Assert.Equal("9.1.0", com.DeviceInfo.FirmwareVersion);
            Assert.Equal(4, com.DeviceInfo.NumPorts);
            Assert.Equal(DeviceType.TV2N, com.DeviceInfo.DeviceType);
            device.Stop();
        }

        [Fact]
        public void FactoryThrowsWhereNothingListens()
        {
            var device = new StandInDevice(new StandInOptions());
            // The port comes from a real start and is then closed again, so the connect inside the
            // assertion reaches a port that has no listener.
            int port = device.Start(0);
            device.Stop();
            Assert.ThrowsAny<Exception>(() => Connect(device, port));
        }

        [Theory]
        [InlineData("10.2.4")]
        [InlineData("9.1.0")]
        [InlineData("5.0.12")]
        public void RenamedSensorShowsOnceTheCacheHasExpired(string firmware)
        {
            // The shorter cache timeout is set only while the connection is built and is restored
            // straight after. The 600 ms sleep later relies on the connection having taken 500 ms
            // when it was created.
            int timeout = Properties.Settings.Default.InfoCacheTimeout;
            Properties.Settings.Default.InfoCacheTimeout = 500;
            var (device, com) = StandIn(firmware);
            Properties.Settings.Default.InfoCacheTimeout = timeout;

            DeviceSensorInfoList before = com.DownloadSensorInfo();
            Assert.Equal("", before[0].SensorName);
            Assert.Equal(DeviceChannelType.DEVICE_CHANNEL_TYPE_HUMIDITY, before[0].Channels[1].ChannelType);
            Assert.Equal(DeviceChannelType.DEVICE_CHANNEL_TYPE_PRESSURE, before[1].Channels[1].ChannelType);
            Assert.False(before[2].IsSensorConnected);

            // The rename reaches the device at once, but the next download still comes from the
            // cache. Only after the 600 ms sleep, past the 500 ms timeout, is the new name read
            // back.
            com.UpdateSensorInfo('1', "Lab A fridge");
            Assert.Equal("Lab A fridge", device.GetSensorName(1));
            Assert.Equal("", com.DownloadSensorInfo()[0].SensorName);
            Thread.Sleep(600);
            Assert.Equal("Lab A fridge", com.DownloadSensorInfo()[0].SensorName);
            device.Stop();
        }

        [Fact]
        public void AlarmInfoHoldsTheLimitsOfEachChannel()
        {
            var (device, com) = StandIn();
            DeviceAlarmInfo alarms = com.DownloadAlarmInfo();
            Assert.Equal(4, alarms.Limits.Count);
            // Each limit is a channel type with an optional low bound and an optional high bound.
            // Here port 1's humidity channel has only a high limit of 70.
            Assert.Equal((DeviceChannelType.DEVICE_CHANNEL_TYPE_HUMIDITY, (double?)null, (double?)70.0), alarms.Limits[0][1]);
            Assert.Empty(alarms.Limits[3]);
            device.Stop();
        }

        [Fact]
        public void CurrentHoldsReadingsClockAndBattery()
        {
            var (device, com) = StandIn(battery: "LOW");
            DeviceCurrent current = com.DownloadCurrent();
            Assert.Equal(DeviceCurrent.BatteryState.LOW, current.Battery);
            Assert.True(current.ClockKnown);
            Assert.Equal(2, current.NumChannels(0));
            DeviceCurrentValue temperature = current.GetValue(0, 0);
            Assert.True(temperature.ValueKnown);
            Assert.InRange(temperature.Value, 13.9, 30.1);
            // The expected alarm follows the thresholds written here: a reading of 29.0 gives
            // HIGH, 14.2 gives LOW and 20.0 gives NEITHER.
            Assert.Equal(temperature.Value > 28 ? AlarmLimit.HIGH : temperature.Value < 15 ? AlarmLimit.LOW : AlarmLimit.NEITHER, temperature.Alarm);
            device.Stop();
        }

        [Fact]
        public void DebugInfoAndRebootAreAnswered()
        {
            var (device, com) = StandIn();
            Assert.Contains("Uptime", com.DownloadDebugInfo().Text);
            com.RebootToBootloader();
            device.Stop();
        }

        [Fact]
        public void DataDownloadComesInBlocksAndAnAbortEndsIt()
        {
            var (device, com) = StandIn();
            DeviceSensorInfoList sensors = com.DownloadSensorInfo();
            var blocks = new List<int>();
            com.DownloadBlockComplete += (sender, data, e) => blocks.Add(data.Times.Count);

            // The 250 samples from the first sensor's start time arrive in blocks of at most 100,
            // so the handler records 100, 100 and 50.
            DeviceSensorData all = com.DownloadData(null, 0, sensors[0].StartTime, 250);
            Assert.Equal(new[] { 100, 100, 50 }, blocks);
            Assert.Equal(250, all.Times.Count);
            Assert.Equal(sensors[0].StartTime, all.Times[0]);
            Assert.All(all.Values, v => Assert.InRange(v[0], 13.9, 30.1));
            Assert.NotEmpty(all.Tests);

            blocks.Clear();
            // The first handler stays attached and runs before this one. So blocks records the
            // single block that arrives before the abort, and the download ends at 100 samples.
            com.DownloadBlockComplete += (sender, data, e) => com.AbortDownload();
            Assert.Equal(100, com.DownloadData(null, 0, sensors[0].StartTime, 250).Times.Count);
            Assert.Single(blocks);
            device.Stop();
        }

        /// <summary>
        /// Builds one port's block of a firmware-10 listing in the order the parser reads it. The
        /// order is port number, serial, channel count, sample and store periods, the given last
        /// date with a fixed time, a fixed first date and time, the channel description and the
        /// sensor name.
        /// </summary>
        private static string Fw10Port(int number, string lastDate, string name)
        {
            return number + "\nSerial S" + number + "\n1 channels\nSampled every 10 seconds\nStored every 60 seconds\n" +
                lastDate + "\n10:00:00\n01/02/26\n09:00:00\n1T\nModel X\n16 bits signed\n30D4 125.0\nF060 -40.0\nC\n" + name + "\n";
        }

        /// <summary>
        /// The using block disposes the scripted device once its listing has been parsed.
        /// </summary>
        private static DeviceSensorInfoList Scripted(string firmware, int ports, string listing)
        {
            var replies = new Dictionary<char, string> { { 'I', ScriptedDevice.DeviceInfo(firmware, ports) }, { '?', listing } };
            using (var device = new ScriptedDevice(replies))
                return new DeviceComVersion2(device.Stream).DownloadSensorInfo();
        }

        [Fact]
        public void Firmware10ListingRules()
        {
            // Port 1's last date names a day that does not exist, port 2 answers only that it has
            // no data, and port 3 keeps its default name.
            DeviceSensorInfoList list = Scripted("10.0.1", 3,
                Fw10Port(1, "02/30/26", "Lab A") + "2\nNo data\n" + Fw10Port(3, "01/03/26", "Default probe name"));
            Assert.Equal(-4000, list[0].Channels[0].MinCode);
            Assert.Equal(12500, list[0].Channels[0].MaxCode);
            // An impossible last-sample date is read as this fixed DateTime instead of failing the
            // whole listing.
            Assert.Equal(new DateTime(1111, 1, 1, 1, 1, 1), list[0].LastTime);
            Assert.Equal("Lab A", list[0].SensorName);
            Assert.False(list[1].IsSensorConnected);
            Assert.Equal(new DateTime(2026, 1, 3, 10, 0, 0), list[2].LastTime);
            // The default name in the listing comes back as an empty sensor name.
            Assert.Equal("", list[2].SensorName);
        }

        [Fact]
        public void Firmware9ListingReadsCalibrationPoints()
        {
            // Firmware 9 lists the model before the serial. It adds a calibration date with
            // measured and actual pairs, and a filter line after the units.
            DeviceSensorInfoList list = Scripted("9.1.0", 1,
                "1\nModel X\nSerial S1\n1 channels\nCalibrated 03/14/24 09:30:00\n2 points\nMeasured 0.5\nActual 0.0\nMeasured 40.2\nActual 40.0\n" +
                "Sampled every 10 seconds\nStored every 60 seconds\n01/03/26\n10:00:00\n01/02/26\n09:00:00\n" +
                "1T\n16 bits signed\n30D4 125.0\nF060 -40.0\nC\nIIR filter 50% last output\nDefault name\n");
            DeviceSensorChannelInfo channel = list[0].Channels[0];
            Assert.Equal(new[] { 0.5, 40.2 }, channel.CalibrationPoints.Select(p => p.Measured));
            Assert.Equal(new[] { 0.0, 40.0 }, channel.CalibrationPoints.Select(p => p.Actual));
            Assert.Equal("IIR filter 50% last output", channel.Filter);
            Assert.Equal(60, list[0].StorePeriod);
        }

        [Fact]
        public void MalformedListingLineGivesAParseErrorNotACrash()
        {
            // Only the sample-period line is malformed. The asserts show that the period falls
            // back to 0, that later fields such as the store period are still read, and that the
            // log names the form the line should have had.
            DeviceSensorInfoList list = Scripted("10.0.1", 1,
                Fw10Port(1, "01/03/26", "Default name").Replace("Sampled every 10 seconds", "Sampled now"));
            Assert.Equal(0, list[0].SamplePeriod);
            Assert.Equal(60, list[0].StorePeriod);
            Assert.Contains("Sampled every <num> seconds", File.ReadAllText(LogFile.GetFilename("TView")));
        }
    }
}
