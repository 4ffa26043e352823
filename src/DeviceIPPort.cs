/*
 * An IP device port whose address is the host and port joined by a colon; the port defaults to 80.
 */
using System.Xml.Serialization;

namespace TView
{
    public class DeviceIPPort : DevicePort
    {
        string _address;
        string _port;


        public DeviceIPPort(string address, string port="80") : base(DevicePort.ConnectionType.IP, address + ":" + port)
        {
            _address = address;
            _port = port;
        }
    }
}
