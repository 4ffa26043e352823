/*
 * Holds a device's sensor information as an array indexed by port, read through an indexer and
 * counted by Count.
 */
namespace TView
{
    /// <summary>
    /// One DeviceSensorInfo per port of the device.
    /// </summary>
    public class DeviceSensorInfoList : DeviceDownloadInfo
    {
        /// <summary>
        /// Starts empty, so Count gives 0 and any port index throws until an array is assigned.
        /// </summary>
        public DeviceSensorInfo[] SensorInfo { get; set; } = new DeviceSensorInfo[0];

        public DeviceSensorInfo this[int port]
        {
            get { return SensorInfo[port]; }
            set { SensorInfo[port] = value; }
        }

        public int Count()
        {
            return SensorInfo.Length;
        }
    }
}
