/*
 * Reads a device's sensor list and alarm limits on a background thread once the form has loaded,
 * then hands the results to the UI thread to fill a four-column list. Download catches any failure
 * and passes on only its message. Fill then either shows that message in the status label or adds
 * one row per limit, labelled with the port's sensor name. InDisplayUnit formats each limit
 * according to the current temperature and pressure settings.
 */
using System;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;

namespace TView
{
    /// <summary>
    /// Shows the alarm limits of a device's sensors, downloaded through its link, in the units
    /// chosen for display.
    /// </summary>
    public class AlarmSettings : Form
    {
        private readonly int _device_data_id;
        private readonly ListView _list;
        private readonly Label _status;

        public AlarmSettings(int device_data_id)
        {
            _device_data_id = device_data_id;
            Text = "Alarm Settings - " + DeviceDatabase.Instance.DeviceName(device_data_id);
            BackColor = Color.LightBlue;
            ClientSize = new Size(460, 300);
            Font = new Font("Microsoft Sans Serif", 9F, FontStyle.Regular, GraphicsUnit.Point, (byte)0);
            _status = new Label();
            _status.SetBounds(10, 10, 440, 20);
            _status.Text = "Reading the alarm limits from the device...";
            _list = new ListView();
            _list.View = View.Details;
            _list.FullRowSelect = true;
            _list.SetBounds(10, 35, 440, 215);
            _list.Columns.Add("Sensor", 140);
            _list.Columns.Add("Channel", 110);
            _list.Columns.Add("Low limit", 90);
            _list.Columns.Add("High limit", 90);
            Button closeButton = new Button();
            closeButton.Text = "CLOSE";
            closeButton.SetBounds(360, 262, 90, 27);
            closeButton.Click += (sender, e) => Close();
            Controls.Add(_status);
            Controls.Add(_list);
            Controls.Add(closeButton);
            // Starting on Load means the form's handle exists by the time Download posts back with
            // BeginInvoke. As a background thread, the read does not keep the process alive if the
            // program exits while it runs.
            Load += (sender, e) => new Thread(Download) { IsBackground = true }.Start();
        }

        private void Download()
        {
            string error = null;
            DeviceAlarmInfo alarms = null;
            DeviceSensorInfoList sensors = null;
            try
            {
                DeviceLinkHandle handle = DeviceLinkDatabase.Instance.Get(_device_data_id);
                // A missing link is raised as an ordinary exception, so it takes the same error
                // path as a failed download.
                if (handle == null) throw new Exception("The device is not connected.");
                sensors = handle.DeviceLink.DownloadSensorInfo();
                // Sensors are read first; if that read throws, the alarm limits are not requested
                // at all.
                alarms = handle.DeviceLink.DownloadAlarmInfo();
            }
            catch (Exception e)
            {
                error = e.Message;
            }
            // Nothing is posted once the window has been closed and disposed, since BeginInvoke on
            // a disposed control throws.
            if (IsDisposed) return;
            // Fill touches the controls, so it must run on the UI thread. On error, alarms or
            // sensors may still be null, but Fill returns before it uses them.
            BeginInvoke(new Action(() => Fill(alarms, sensors, error)));
        }

        private void Fill(DeviceAlarmInfo alarms, DeviceSensorInfoList sensors, string error)
        {
            if (error != null)
            {
                _status.Text = "Unable to read the alarm limits: " + error;
                return;
            }
            _status.Text = "Alarm limits of " + DeviceDatabase.Instance.DeviceName(_device_data_id);
            // Limits is indexed by port, and each port may hold several entries, giving one row
            // per entry; a port with no entries adds no row.
            for (int port = 0; port < alarms.Limits.Count; port++)
            {
                foreach (var limits in alarms.Limits[port])
                {
                    // Example: port 2 with no sensor info, or with an empty name, is labelled
                    // "Sensor 3", because ports count from zero.
                    string sensor = port < sensors.Count() && sensors[port].SensorName != "" ? sensors[port].SensorName : "Sensor " + (port + 1);
                    _list.Items.Add(new ListViewItem(new[] { sensor, DeviceChannelTypeConvert.Name(limits.ChannelType),
                        InDisplayUnit(limits.ChannelType, limits.Low), InDisplayUnit(limits.ChannelType, limits.High) }));
                }
            }
        }

        /// <summary>
        /// A limit in the display unit: temperatures in degrees C or F, pressures in inches of
        /// water (as the device reads them) or hPa.
        /// </summary>
        private static string InDisplayUnit(DeviceChannelType type, double? limit)
        {
            // A missing limit shows as "none", whatever the channel type.
            if (!limit.HasValue) return "none";
            double value = limit.Value;
            switch (type)
            {
                case DeviceChannelType.DEVICE_CHANNEL_TYPE_TEMPERATURE:
                    // Temperature limits arrive in Celsius. Example: 25 shows as 77.0˚F when
                    // Fahrenheit is chosen and as 25.0˚C otherwise.
                    if (Temperature.Instance.Setting == Temperature.Units.FAHRENHEIT)
                        return Temperature.CelsiusToFahrenheit(value).ToString("0.0") + "˚F";
                    return value.ToString("0.0") + "˚C";
                case DeviceChannelType.DEVICE_CHANNEL_TYPE_HUMIDITY:
                    return value.ToString("0") + "%";
                case DeviceChannelType.DEVICE_CHANNEL_TYPE_PRESSURE:
                    // Pressure limits arrive in inches of water and are converted only when hPa is
                    // chosen; both units show three decimals.
                    if (Pressure.Instance.Setting == Pressure.Units.HECTOPASCALS)
                        return Pressure.WaterColumnsToHectoPascals(value).ToString("0.000") + " hPa";
                    return value.ToString("0.000") + "\"W";
                default:
                    // Other channel types show the raw number with default formatting.
                    return value.ToString();
            }
        }
    }
}
