namespace TView
{
    /// <summary>
    /// A byte stream to a device.
    /// </summary>
    public abstract class TViewStream
    {
        public DevicePort DevicePort { get; }

        protected TViewStream(DevicePort port)
        {
            DevicePort = port;
        }

        public abstract void Open();
        public abstract void Close();
        public abstract void Write(byte[] bytes, int count);

        /// <summary>
        /// Reads what has arrived within timeout_ms: the byte count, 0 once the device has ended
        /// its reply, or -1 when nothing came in time.
        /// </summary>
        public abstract int Read(byte[] buffer, int timeout_ms);
    }
}
