namespace TView
{
    /// <summary>
    /// What the device says about itself; AlertEmailAddress is set by the user, not the device.
    /// </summary>
    public class DeviceInfo : DeviceDownloadInfo
    {
        public DeviceType DeviceType { get; set; }
        public string SerialNumber { get; set; } = "";
        public string FirmwareVersion { get; set; } = "";
        public int NumPorts { get; set; }
        public string AlertEmailAddress { get; set; } = "";
    }
}
