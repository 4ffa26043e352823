namespace TView
{
    public static class DevicePortFactory
    {
        /// <summary>
        /// Rebuilds the port of the right kind from its stored connection type and address.
        /// </summary>
        public static DevicePort GetDevicePort(DevicePort.ConnectionType connection, string address)
        {
            if (connection == DevicePort.ConnectionType.IP)
            {
                int colon = address.LastIndexOf(':');
                return new DeviceIPPort(address.Substring(0, colon), address.Substring(colon + 1));
            }
            return new DeviceSerialPort(address);
        }
    }
}
