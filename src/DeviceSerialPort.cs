namespace TView
{
    /// <summary>
    /// The address of a device on a serial port.
    /// </summary>
    public class DeviceSerialPort : DevicePort
    {
        public DeviceSerialPort(string address) : base(ConnectionType.Serial, address)
        {
        }
    }
}
