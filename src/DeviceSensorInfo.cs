using System;
using System.Collections.Generic;

namespace TView
{
    /// <summary>
    /// The sensor on one port; an empty Model means no sensor is connected.
    /// </summary>
    public class DeviceSensorInfo
    {
        public string Model { get; set; } = "";
        public string SerialNumber { get; set; } = "";
        public int SamplePeriod { get; set; }
        public int StorePeriod { get; set; }
        public DateTime LastTime { get; set; }
        // An empty port has no samples: its start is later than any other, so it never widens a
        // device's range.
        public DateTime StartTime { get; set; } = DateTime.MaxValue;
        public DateTime Calibrated { get; set; }
        public string SensorName { get; set; } = "";
        public List<DeviceSensorChannelInfo> Channels { get; } = new List<DeviceSensorChannelInfo>();

        public bool IsSensorConnected
        {
            get { return !string.IsNullOrEmpty(Model); }
        }

        /// <summary>
        /// Marks the sensor as never calibrated.
        /// </summary>
        public void CalibrationNone()
        {
            Calibrated = DateTime.MinValue;
        }
    }
}
