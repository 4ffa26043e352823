using System;
using System.Globalization;
using System.Threading;

namespace TView
{
    /// <summary>
    /// One connected device: its DeviceCom, run under the comm lock. Every operation waits for
    /// TViewCommLock, so it never talks to a device while a window or another link does, and
    /// releases it when the operation ends; AbortDownload only sets a flag, so it does not wait.
    /// Each operation writes a line into the device's communication log (its DebugForm).
    /// </summary>
    public class DeviceLink
    {
        public delegate void DownloadCompleteDelegate(DeviceLink sender, DeviceDownloadInfo info, Exception e);

        /// <summary>
        /// Raised, on the downloading thread and with the comm lock held, after each block of a
        /// data download.
        /// </summary>
        public event DownloadCompleteDelegate DownloadBlockComplete;

        // how long to sleep between two tries for the comm lock
        private const int LOCK_RETRY = 20;

        private readonly DeviceData _device_data;

        public DeviceCom DeviceCom { get; }

        internal DeviceLink(DeviceData device_data, DeviceCom device_com)
        {
            _device_data = device_data;
            DeviceCom = device_com;
            DeviceCom.DownloadBlockComplete += DeviceCom_DownloadBlockComplete;
        }

        public DeviceInfo DownloadDeviceInfo()
        {
            return Run("Device info", () => DeviceCom.DownloadDeviceInfo());
        }

        public DeviceSensorInfoList DownloadSensorInfo()
        {
            return Run("Sensor info", () => DeviceCom.DownloadSensorInfo());
        }

        public DeviceAlarmInfo DownloadAlarmInfo()
        {
            return Run("Alarm limits", () => DeviceCom.DownloadAlarmInfo());
        }

        public DeviceCurrent DownloadCurrent()
        {
            return Run("Current readings", () => DeviceCom.DownloadCurrent());
        }

        /// <summary>
        /// num_samples stored samples of port (0-based) from the first at or after start. The
        /// device and sensor info may be null; they are then downloaded first.
        /// </summary>
        public DeviceSensorData DownloadData(DeviceDownloadCallbackDelegate block_callback, int port, DateTime start, int num_samples,
            DeviceInfo device_info, DeviceSensorInfoList sensor_info)
        {
            string what = "Data of sensor " + (port + 1) + ", " + num_samples + " samples from " + start.ToString("G", CultureInfo.InvariantCulture);
            return Run(what, () => DeviceCom.DownloadData(block_callback, port, start, num_samples, device_info, sensor_info));
        }

        /// <summary>
        /// Stops the data download running on this device after its current block.
        /// </summary>
        public void AbortDownload()
        {
            DeviceCom.AbortDownload();
        }

        private T Run<T>(string what, Func<T> operation)
        {
            while (!TViewCommLock.Instance.Lock()) Thread.Sleep(LOCK_RETRY);
            try
            {
                Log(what);
                T result = operation();
                Log(what + ": done");
                return result;
            }
            catch (Exception e)
            {
                Log(what + ": failed: " + e.Message);
                throw;
            }
            finally
            {
                TViewCommLock.Instance.Release();
            }
        }

        private void Log(string text)
        {
            // null while the program shuts down
            DeviceComDebugForm form = _device_data.DebugForm;
            if (form != null) form.AddText(DateTime.Now.ToString("HH:mm:ss ", CultureInfo.InvariantCulture) + text + Environment.NewLine);
        }

        private void DeviceCom_DownloadBlockComplete(DeviceCom sender, DeviceSensorData data, Exception e)
        {
            DownloadBlockComplete?.Invoke(this, data, e);
        }
    }
}
