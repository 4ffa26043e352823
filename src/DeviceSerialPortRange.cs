namespace TView
{
    /// <summary>
    /// Serial ports to look for a device at, from first to last.
    /// </summary>
    public class DeviceSerialPortRange
    {
        public DevicePort Port { get; }

        public DeviceSerialPortRange(DeviceSerialPort first, DeviceSerialPort last)
        {
            Port = new DeviceSerialPort(first.Address == last.Address ? first.Address : first.Address + "-" + last.Address);
        }
    }
}
