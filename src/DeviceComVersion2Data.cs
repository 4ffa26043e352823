using System;

namespace TView
{
    /// <summary>
    /// One operation that DeviceComVersion2 runs on the device's stream.
    /// </summary>
    public abstract class DeviceComVersion2Data
    {
        private volatile bool _abort = false;

        public bool Abort
        {
            get { return _abort; }
            set { _abort = value; }
        }

        public abstract DeviceDownloadInfo Download(TViewStream stream, Cache<Type, DeviceDownloadInfo> cache);
    }
}
