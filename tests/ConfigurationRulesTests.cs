/*
 * Checks small configuration rules one by one: how the e-mail recipient list is split, that a
 * download schedule's copy owns its ports, that port and device collections take a key as text and
 * refuse a duplicate port, that each device and port keeps one sensor name, and that the comm lock
 * is held by one taker at a time. Sensor names and the comm lock are process-wide singletons, so
 * whatever one test leaves there is seen by the tests after it.
 */
using Xunit;

namespace TView.Tests
{
    // The comm lock is taken by the device links of the collection's DeviceLinkTests too.
    [Collection("DeviceDatabase")]
    public class ConfigurationRulesTests
    {
        [Fact]
        public void SendToListSplitsOnCommasOutsideQuotesAndDropsEmptyEntries()
        {
            // Commas inside quotes do not split an entry; entries are trimmed, and blank and
            // trailing entries are dropped.
            var list = EmailAlertConfiguration.getSendToList("a@x.com, \"Doe, John\" <j@y.com>, ,b@z.com,");
            Assert.Equal(new[] { "a@x.com", "\"Doe, John\" <j@y.com>", "b@z.com" }, list);
            Assert.Empty(EmailAlertConfiguration.getSendToList(""));
        }

        [Fact]
        public void SendToListKeepsAnEscapedQuoteInsideTheQuotedPart()
        {
            var list = EmailAlertConfiguration.getSendToList("\"A \\\", B\" <a@x.com>,c@y.com");
            Assert.Equal(new[] { "\"A \\\", B\" <a@x.com>", "c@y.com" }, list);
        }

        [Fact]
        public void ScheduleCloneHasItsOwnPorts()
        {
            var schedule = new DownloadSchedule { ID = 1, DeviceDataID = 2, FilenameBase = "f", NewFileFrequency = DownloadSchedule.NewFileFrequencyEnum.MONTHLY, Ports = new PortCollection() };
            schedule.Ports.Add(new PortConfigurationElement(1));
            // DeepCopy gives the copy its own PortCollection: adding port 2 to the copy leaves the
            // original with one port.
            var copy = schedule.DeepCopy();
            copy.Ports.Add(new PortConfigurationElement(2));
            Assert.Single(schedule.Ports);
            Assert.Equal(2, copy.Ports.Count);
            Assert.Equal(DownloadSchedule.NewFileFrequencyEnum.MONTHLY, copy.NewFileFrequency);
        }

        [Fact]
        public void PortCollectionRefusesADuplicatePort()
        {
            var ports = new PortCollection();
            ports.Add(new PortConfigurationElement(3));
            // A second add of port 3 is dropped without an exception.
            ports.Add(new PortConfigurationElement(3));
            Assert.Single(ports);
        }

        [Fact]
        public void SensorNamesAreKeptOncePerDeviceAndPort()
        {
            TV2SensorNames.Instance.updateNames("SN1001", "1", "Fridge");
            // A later name replaces the earlier one for the same serial and port, and a port with
            // no name gives null.
            TV2SensorNames.Instance.updateNames("SN1001", "1", "Freezer");
            Assert.Equal("Freezer", TV2SensorNames.Instance.getSensorName("SN1001", "1"));
            Assert.Null(TV2SensorNames.Instance.getSensorName("SN1001", "2"));
        }

        [Fact]
        public void PortsAndDevicesAreRemovedByTheirNumberAsText()
        {
            var ports = new PortCollection();
            ports.Add(new PortConfigurationElement(2));
            // Remove takes the port number or device ID as text.
            ports.Remove("2");
            Assert.Empty(ports);
            var devices = new DeviceDataElementCollection();
            devices.Add(new DeviceData { ID = 7 });
            devices.Remove("7");
            Assert.Empty(devices);
        }

        [Fact]
        public void CommLockIsTakenOnlyOnceUntilReleased()
        {
            var commLock = TViewCommLock.Instance;
            Assert.True(commLock.Lock());
            Assert.False(commLock.Lock());
            commLock.Release();
            Assert.True(commLock.Lock());
            // The lock is released at the end so later tests and the device links can take it.
            commLock.Release();
        }
    }
}
