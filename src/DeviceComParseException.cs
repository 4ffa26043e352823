using System;

namespace TView
{
    /// <summary>
    /// A reply from the device that did not match the expected layout.
    /// </summary>
    public class DeviceComParseException : Exception
    {
        public DeviceComParseException(string message) : base(message)
        {
        }
    }
}
