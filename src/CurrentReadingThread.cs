using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;

namespace TView
{
    /// <summary>
    /// A background reader for one device. At every interval it reads the device's current values
    /// through its link and plots those of the set-up ports on the chart; with a download schedule
    /// it also downloads the new stored samples of the schedule's ports and writes them to the
    /// schedule's chart file. Everything it learns goes into its StatusFusion.
    /// </summary>
    public class CurrentReadingThread
    {
        public delegate void UpdateEventDelegate(CurrentReadingThread sender);
        public event UpdateEventDelegate DeviceInfoUpdateEvent;
        public event UpdateEventDelegate CurrentUpdateEvent;

        public int device_data_id;

        private readonly StatusFusion _status;
        private readonly object _sync = new object();
        private readonly ManualResetEvent _stop = new ManualResetEvent(false);
        private Thread _thread;
        private PortCollection _ports;
        private DownloadSchedule _schedule;
        private bool _communication_ok = true;
        // the schedule's file in use and, per port, the time of the last sample written to it
        private string _filename;
        private readonly Dictionary<int, DateTime> _last_sample = new Dictionary<int, DateTime>();

        public ChartData Chart { get; }
        public DeviceInfo DeviceInfo { get; private set; }
        public DeviceSensorInfoList SensorInfoList { get; private set; }
        public DeviceCurrent Current { get; private set; }
        public bool DownloadAborted { get; private set; }

        public CurrentReadingThread(int device_data_id, ChartData chart)
        {
            this.device_data_id = device_data_id;
            Chart = chart;
            _status = new StatusFusion(device_data_id, chart, new TViewEventLog(device_data_id));
        }

        /// <summary>
        /// Plots the current values of these ports (0-based) and starts reading.
        /// </summary>
        public void SetupPorts(PortCollection ports)
        {
            lock (_sync) { _ports = ports; }
            Start();
        }

        /// <summary>
        /// Backs up the schedule's ports into its file and starts reading; a changed schedule
        /// starts its file afresh.
        /// </summary>
        public void SetupSchedule(DownloadSchedule schedule)
        {
            lock (_sync)
            {
                _schedule = schedule.DeepCopy();
                _filename = null;
            }
            Start();
        }

        public void AbortDownloading()
        {
            DownloadAborted = true;
            _stop.Set();
            DeviceLinkHandle handle = DeviceLinkDatabase.Instance.Get(device_data_id);
            if (handle != null) handle.DeviceLink.AbortDownload();
        }

        private void Start()
        {
            lock (_sync)
            {
                if (_thread != null) return;
                _thread = new Thread(Run);
                _thread.IsBackground = true;
                _thread.Name = "Reader of device " + device_data_id;
                _thread.Start();
            }
        }

        private void Run()
        {
            do
            {
                try
                {
                    Read();
                }
                catch (Exception e)
                {
                    Debug.log("Reading device " + device_data_id + " failed: " + e.Message);
                    ReadFailed();
                }
            }
            while (!_stop.WaitOne(Properties.Settings.Default.CurrentReadingInterval));
        }

        private void Read()
        {
            DeviceLinkHandle handle = DeviceLinkDatabase.Instance.Get(device_data_id);
            if (handle == null)
            {
                // before the links have looked at every address, the device may still be found
                if (DeviceLinkDatabase.Instance.Searched) ReadFailed();
                return;
            }
            DeviceLink link = handle.DeviceLink;

            DeviceInfo info = link.DownloadDeviceInfo();
            DeviceSensorInfoList sensors = link.DownloadSensorInfo();
            bool changed = DeviceInfo == null || DeviceInfo.SerialNumber != info.SerialNumber;
            DeviceInfo = info;
            SensorInfoList = sensors;
            if (changed) DeviceInfoUpdateEvent?.Invoke(this);

            DeviceCurrent current = link.DownloadCurrent();
            CommunicationStatus(true);
            Current = current;
            PlotCurrent(current);
            _status.AddCurrentUpdate(this);
            CurrentUpdateEvent?.Invoke(this);

            DownloadSchedule schedule;
            lock (_sync) { schedule = _schedule; }
            if (schedule != null && !DownloadAborted) Backup(link, schedule);
        }

        /// <summary>
        /// The device did not answer: its current values are no longer known, and the update shows
        /// the window that it waits for the device. The next good read brings the values back.
        /// </summary>
        private void ReadFailed()
        {
            CommunicationStatus(false);
            if (Current == null) return;
            DeviceCurrent waiting = new DeviceCurrent();
            foreach (List<DeviceCurrentValue> values in Current.Values) waiting.Values.Add(new List<DeviceCurrentValue>(new DeviceCurrentValue[values.Count]));
            Current = waiting;
            CurrentUpdateEvent?.Invoke(this);
        }

        private void CommunicationStatus(bool okay)
        {
            if (okay == _communication_ok) return;
            _communication_ok = okay;
            _status.AddCommunicationStatusChanged(this, okay);
            _status.EventLog.Add(okay ? "Communication restored" : "Communication lost");
        }

        private void PlotCurrent(DeviceCurrent current)
        {
            PortCollection ports;
            lock (_sync) { ports = _ports; }
            if (ports == null) return;
            DateTime when = current.ClockKnown ? current.Clock : DateTime.Now;
            foreach (PortConfigurationElement port in ports)
            {
                if (port.Port >= current.NumPorts()) continue;
                for (int channel = 0; channel < current.NumChannels(port.Port); channel++)
                {
                    DeviceCurrentValue value = current.GetValue(port.Port, channel);
                    if (value.ValueKnown) GetCurve(port.Port, channel).AddPoint(when, Curve.FromDevice(value.ChannelType, value.Value));
                }
            }
            Chart.Redraw(true);
        }

        private Curve GetCurve(int port, int channel)
        {
            DeviceSensorChannelInfo info = SensorInfoList[port].Channels[channel];
            string name = DeviceDatabase.Instance.CurveName(device_data_id, SensorInfoList[port], port, channel);
            foreach (Curve curve in Chart.GetCurves())
                if (curve.Port == port && curve.ChannelType == info.ChannelType && curve.Name == name) return curve;
            Curve added = new Curve(name, device_data_id, port, info.ChannelType);
            Chart.AddCurve(added);
            return added;
        }

        /// <summary>
        /// Downloads the samples stored since the last backup of each port of the schedule,
        /// reports the alarm and test records among them and writes the schedule's file, which is
        /// a new one for every period of the schedule's NewFileFrequency.
        /// </summary>
        private void Backup(DeviceLink link, DownloadSchedule schedule)
        {
            DateTime now = DateTime.Now;
            string filename = Filename(schedule, now);
            string user, pass;
            UserInfo.Instance.GetUserInfo(out user, out pass);
            if (filename != _filename)
            {
                StartFile(filename, user, pass);
            }

            bool added = false;
            foreach (PortConfigurationElement port in schedule.Ports)
            {
                if (port.Port >= SensorInfoList.Count() || !SensorInfoList[port.Port].IsSensorConnected) continue;
                DeviceSensorInfo sensor = SensorInfoList[port.Port];
                DateTime start = PeriodStart(schedule.NewFileFrequency, now);
                if (_last_sample.ContainsKey(port.Port) && _last_sample[port.Port] >= start) start = _last_sample[port.Port].AddSeconds(1);
                if (start < sensor.StartTime) start = sensor.StartTime;
                if (sensor.StorePeriod <= 0 || sensor.LastTime < start) continue;
                int count = (int)((sensor.LastTime - start).TotalSeconds / sensor.StorePeriod) + 1;

                DeviceSensorData data = link.DownloadData(null, port.Port, start, count, DeviceInfo, SensorInfoList);
                for (int i = 0; i < data.Times.Count; i++)
                    for (int channel = 0; channel < data.Values[i].Length; channel++)
                        GetCurve(port.Port, channel).AddPoint(data.Times[i], Curve.FromDevice(sensor.Channels[channel].ChannelType, data.Values[i][channel]));
                foreach (var alarm in data.Alarms)
                    _status.AddDownloadAlarm(this, alarm.When, port.Port, alarm.Channel, alarm.Limit, alarm.IsStart);
                foreach (var test in data.Tests)
                    _status.AddDownloadTest(this, test.When, port.Port, test.IsStart);
                if (data.Times.Count > 0)
                {
                    _last_sample[port.Port] = data.Times[data.Times.Count - 1];
                    added = true;
                }
            }
            if (added)
            {
                txv.write(Chart, filename, user, pass);
                Chart.Redraw(true);
            }
        }

        /// <summary>
        /// Empties the chart for a new file; a file of this period already there is read back, so
        /// the backup goes on after its last samples.
        /// </summary>
        private void StartFile(string filename, string user, string pass)
        {
            while (Chart.CurveCount > 0) Chart.RemoveCurve(0);
            _last_sample.Clear();
            _filename = filename;
            if (!File.Exists(filename)) return;
            List<string> errors;
            try { errors = txv.read(Chart, filename, user, pass); }
            catch (FormatException e) { errors = new List<string> { e.Message }; }
            foreach (string error in errors) Debug.log("Backup " + filename + ": " + error);
            foreach (Curve curve in Chart.GetCurves())
            {
                List<(DateTime Time, double Value)> points = curve.GetPoints();
                if (points.Count == 0) continue;
                DateTime last = points[points.Count - 1].Time;
                if (!_last_sample.ContainsKey(curve.Port) || _last_sample[curve.Port] < last) _last_sample[curve.Port] = last;
            }
        }

        internal static DateTime PeriodStart(DownloadSchedule.NewFileFrequencyEnum frequency, DateTime when)
        {
            switch (frequency)
            {
                case DownloadSchedule.NewFileFrequencyEnum.DAILY: return when.Date;
                case DownloadSchedule.NewFileFrequencyEnum.MONTHLY: return new DateTime(when.Year, when.Month, 1);
                case DownloadSchedule.NewFileFrequencyEnum.SEMI_ANNUALLY: return new DateTime(when.Year, when.Month <= 6 ? 1 : 7, 1);
                default: return new DateTime(when.Year, 1, 1);
            }
        }

        /// <summary>
        /// FilenameBase with the period: "_2026-12-13" daily, "_2026-12" monthly, "_2026-H2"
        /// half-yearly, "_2026" yearly, and the chart file's ".txv".
        /// </summary>
        internal static string Filename(DownloadSchedule schedule, DateTime when)
        {
            string period;
            switch (schedule.NewFileFrequency)
            {
                case DownloadSchedule.NewFileFrequencyEnum.DAILY: period = when.ToString("yyyy-MM-dd"); break;
                case DownloadSchedule.NewFileFrequencyEnum.MONTHLY: period = when.ToString("yyyy-MM"); break;
                case DownloadSchedule.NewFileFrequencyEnum.SEMI_ANNUALLY: period = when.Year + (when.Month <= 6 ? "-H1" : "-H2"); break;
                default: period = when.Year.ToString(); break;
            }
            string base_name = schedule.FilenameBase;
            if (base_name.EndsWith(".txv", StringComparison.OrdinalIgnoreCase)) base_name = base_name.Substring(0, base_name.Length - 4);
            return base_name + "_" + period + ".txv";
        }
    }
}
