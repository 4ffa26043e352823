/*
 * Abstract base for a link to one device over a TViewStream. Subclasses implement the download and
 * control operations and raise the two download events through the protected invokers. DeviceInfo
 * fetches the device's info lazily through DownloadDeviceInfo and then reuses it.
 */
using System;

namespace TView
{
    /// <summary>
    /// A connection to one device and the operations it offers.
    /// </summary>
    public abstract class DeviceCom
    {
        public delegate void DownloadCompleteDelegate(DeviceCom sender, DeviceDownloadInfo info, Exception e);
        public delegate void DownloadBlockCompleteDelegate(DeviceCom sender, DeviceSensorData data, Exception e);

        public event DownloadCompleteDelegate DownloadComplete;
        public event DownloadBlockCompleteDelegate DownloadBlockComplete;

        /// <summary>
        /// Null until the first read of DeviceInfo; after that it is set once and never cleared.
        /// </summary>
        private DeviceInfo _device_info;

        public TViewStream Stream { get; }

        protected DeviceCom(TViewStream stream)
        {
            Stream = stream;
        }

        /// <summary>
        /// The device's info, downloaded on first use and then kept.
        /// </summary>
        public DeviceInfo DeviceInfo
        {
            get
            {
                // Locking the instance makes concurrent first reads wait, so only one of them
                // downloads; the others get the stored result.
                lock (this)
                {
                    // If DownloadDeviceInfo throws, nothing is stored, and the next read tries
                    // again.
                    if (_device_info == null) _device_info = DownloadDeviceInfo();
                    return _device_info;
                }
            }
        }

        public abstract DeviceInfo UpdateSensorInfo(char port, string name);
        public abstract DeviceInfo DownloadDeviceInfo(int retries = -1);
        public abstract DeviceSensorInfoList DownloadSensorInfo();
        public abstract DeviceAlarmInfo DownloadAlarmInfo();
        public abstract DeviceCurrent DownloadCurrent();
        public abstract DeviceDebugInfo DownloadDebugInfo();
        public abstract DeviceSensorData DownloadData(DeviceDownloadCallbackDelegate block_callback, int port, DateTime Start, int num_samples,
            DeviceInfo device_info, DeviceSensorInfoList sensor_info);
        public abstract DeviceSensorData DownloadData(DeviceDownloadCallbackDelegate block_callback, int port, DateTime Start, int num_samples);
        public abstract void AbortDownload();
        public abstract void RebootToBootloader();

        /// <summary>
        /// Subclasses cannot raise the events directly, so they report finished downloads and
        /// blocks through these; with no handler attached, nothing happens.
        /// </summary>
        protected void InvokeDownloadComplete(DeviceDownloadInfo info, Exception e)
        {
            DownloadComplete?.Invoke(this, info, e);
        }

        protected void InvokeDownloadBlockComplete(DeviceSensorData data, Exception e)
        {
            DownloadBlockComplete?.Invoke(this, data, e);
        }
    }
}
