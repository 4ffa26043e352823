namespace TView
{
    public static class DeviceComFactory
    {
        /// <summary>
        /// Asks the device on the stream who it is; throws when nothing answers.
        /// </summary>
        public static DeviceCom GetDeviceCom(TViewStream stream)
        {
            DeviceComVersion2 device = new DeviceComVersion2(stream);
            DeviceInfo info = device.DeviceInfo;
            return device;
        }
    }
}
