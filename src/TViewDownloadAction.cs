using System;
using System.Collections.Generic;
using System.Threading;

namespace TView
{
    /// <summary>
    /// One download from a device, run on the device's link in a background thread: the device
    /// info, the sensor list, and all stored data or the data between SelectedStart and
    /// SelectedLast, of one port or of all (Port -1). A data download puts one curve per channel
    /// of each port with samples onto the chart (none when the chart is null), temperatures in
    /// Celsius. The action is in TViewDownloadActionList from BeginExecute until it completes.
    /// </summary>
    public class TViewDownloadAction
    {
        public delegate void CompleteCallbackDelegate(TViewDownloadAction action, Exception e);

        private volatile bool _aborted;
        private CompleteCallbackDelegate _callback;

        public TViewDownloadAction(int device_data_id, ChartData chart)
        {
            DeviceDataID = device_data_id;
            Chart = chart;
            DeviceName = DeviceDatabase.Instance.DeviceName(device_data_id);
            Port = -1;
        }

        public int DeviceDataID { get; }
        public string DeviceName { get; }
        internal ChartData Chart { get; }

        public bool DownloadDeviceInfo { get; set; }
        public bool DownloadSensorInfoList { get; set; }
        public bool DownloadAllData { get; set; }

        /// <summary>
        /// Download the data between SelectedStart and SelectedLast.
        /// </summary>
        public bool DownloadData { get; set; }
        public DateTime SelectedStart { get; set; }
        public DateTime SelectedLast { get; set; }

        /// <summary>
        /// The port (0-based) whose data is downloaded; -1 for every port.
        /// </summary>
        public int Port { get; set; }

        public DeviceInfo DeviceInfo { get; private set; }
        public DeviceSensorInfoList SensorInfoList { get; private set; }

        /// <summary>
        /// After a data download, one entry per port of the sensor list: the curves of the port's
        /// channels, or null for a port that was not downloaded. Null when no data was asked for.
        /// </summary>
        public List<List<Curve>> Curves { get; private set; }

        /// <summary>
        /// Why the action failed; null when it did not.
        /// </summary>
        public Exception Exception { get; private set; }

        /// <summary>
        /// Whether the action has been asked to stop (TViewDownloadActionList.AbortDownloads).
        /// </summary>
        public bool Aborted
        {
            get { return _aborted; }
        }

        /// <summary>
        /// Starts the action: Started is raised before this returns, and the callback (when not
        /// null), then Complete, once it has ended, on the action's thread.
        /// </summary>
        public void BeginExecute(CompleteCallbackDelegate callback)
        {
            _callback = callback;
            TViewDownloadActionList.Instance.Add(this);
            Thread thread = new Thread(Execute);
            thread.Name = "Download Action Thread";
            thread.IsBackground = true;
            thread.Start();
        }

        internal void Abort(bool abort)
        {
            _aborted = abort;
        }

        /// <summary>
        /// How many samples a sensor stores from start to last: one each StorePeriod from its
        /// StartTime up to its LastTime.
        /// </summary>
        internal static int NumSamples(DeviceSensorInfo sensor, DateTime start, DateTime last)
        {
            if (start < sensor.StartTime) start = sensor.StartTime;
            if (last > sensor.LastTime) last = sensor.LastTime;
            if (last < start) return 0;
            long period = TimeSpan.FromSeconds(sensor.StorePeriod).Ticks;
            // the first stored sample at or after start, and the last at or before last
            long first = ((start - sensor.StartTime).Ticks + period - 1) / period;
            long final = (last - sensor.StartTime).Ticks / period;
            return (int)Math.Max(0, final - first + 1);
        }

        private void Execute()
        {
            Exception error = null;
            try
            {
                DeviceLinkHandle handle = DeviceLinkDatabase.Instance.Get(DeviceDataID);
                if (handle == null) throw new Exception("The device " + DeviceName + " is not connected.");
                DeviceLink link = handle.DeviceLink;
                bool data = DownloadAllData || DownloadData;
                if (DownloadDeviceInfo || data) DeviceInfo = link.DownloadDeviceInfo();
                if (DownloadSensorInfoList || data) SensorInfoList = link.DownloadSensorInfo();
                if (data) DownloadCurves(link);
            }
            catch (Exception e)
            {
                Debug.log("Download from " + DeviceName + " failed: " + e.Message);
                error = e;
            }
            Exception = error;
            TViewDownloadActionList.Instance.Remove(this);
            _callback?.Invoke(this, error);
            TViewDownloadActionList.Instance.InvokeComplete(this);
        }

        private void DownloadCurves(DeviceLink link)
        {
            List<List<Curve>> curves = new List<List<Curve>>();
            for (int port = 0; port < SensorInfoList.Count(); port++) curves.Add(null);
            Curves = curves;

            for (int port = 0; port < SensorInfoList.Count(); port++)
            {
                if ((Port >= 0) && (port != Port)) continue;
                if (_aborted) return;
                DeviceSensorInfo sensor = SensorInfoList[port];
                if (!sensor.IsSensorConnected) continue;

                DateTime start = sensor.StartTime;
                DateTime last = sensor.LastTime;
                if (!DownloadAllData)
                {
                    start = SelectedStart;
                    last = SelectedLast;
                }
                // The abort is passed on from within the download, between two blocks, so it
                // stops this action's download and no other one on the device.
                DeviceSensorData data = link.DownloadData((done, total) => { if (_aborted) link.AbortDownload(); },
                    port, start, NumSamples(sensor, start, last), DeviceInfo, SensorInfoList);

                List<Curve> port_curves = new List<Curve>();
                for (int channel = 0; channel < sensor.Channels.Count; channel++)
                {
                    DeviceSensorChannelInfo channel_info = sensor.Channels[channel];
                    Curve curve = new Curve(DeviceDatabase.Instance.CurveName(DeviceDataID, sensor, port, channel), DeviceDataID, port, channel_info.ChannelType);
                    for (int i = 0; i < data.Times.Count; i++)
                    {
                        if ((data.Times[i] < start) || (data.Times[i] > last)) continue;
                        curve.AddPoint(data.Times[i], Curve.FromDevice(channel_info.ChannelType, data.Values[i][channel]));
                    }
                    port_curves.Add(curve);
                    if ((Chart != null) && (curve.NumPoints > 0)) Chart.AddCurve(curve);
                }
                curves[port] = port_curves;
            }
        }
    }
}
