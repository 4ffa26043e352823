/*
 * Picks the stream for a port: an IP port gets a TViewIPPortStream, and any other connection type
 * throws NotSupportedException.
 */
using System;

namespace TView
{
    public static class TViewStreamFactory
    {
        public static TViewStream GetTViewStream(DevicePort port)
        {
            if (port.Connection == DevicePort.ConnectionType.IP)
                return new TViewIPPortStream(port);
            throw new NotSupportedException("No stream can be opened to the serial port " + port.Address + ".");
        }
    }
}
