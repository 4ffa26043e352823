namespace TView
{
    /// <summary>
    /// An IP address to look for a device at: the device's host with the given TCP port.
    /// </summary>
    public class DeviceIPPortRange
    {
        public DevicePort Port { get; }

        public DeviceIPPortRange(DeviceIPPort address, string port)
        {
            string host = address.Address.Substring(0, address.Address.LastIndexOf(':'));
            Port = new DeviceIPPort(host, port);
        }
    }
}
