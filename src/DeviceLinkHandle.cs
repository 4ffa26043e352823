namespace TView
{
    /// <summary>
    /// A stored device and its link, as DeviceLinkDatabase.Get hands them out.
    /// </summary>
    public class DeviceLinkHandle
    {
        public DeviceData DeviceData { get; }
        public DeviceLink DeviceLink { get; }

        public DeviceLinkHandle(DeviceData device_data, DeviceLink device_link)
        {
            DeviceData = device_data;
            DeviceLink = device_link;
        }
    }
}
