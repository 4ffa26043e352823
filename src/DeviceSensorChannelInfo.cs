using System.Collections.Generic;

namespace TView
{
    /// <summary>
    /// One channel of a sensor: what it measures and how its codes map to measurements.
    /// </summary>
    public class DeviceSensorChannelInfo
    {
        public DeviceChannelType ChannelType { get; set; } = DeviceChannelType.DEVICE_CHANNEL_TYPE_UNKNOWN;
        public int Bits { get; set; }
        public bool Signed { get; set; }
        public int MaxCode { get; set; }
        public int MinCode { get; set; }
        public double MaxMeasurement { get; set; }
        public double MinMeasurement { get; set; }
        public string Units { get; set; } = "";
        public string Filter { get; set; } = "";
        public bool CalibrationKnown { get; set; }
        public List<DeviceSensorCalibrationPoint> CalibrationPoints { get; } = new List<DeviceSensorCalibrationPoint>();

        /// <summary>
        /// The measurement of a code, on the line through (MinCode, MinMeasurement) and
        /// (MaxCode, MaxMeasurement).
        /// </summary>
        public double Measurement(int code)
        {
            if (MaxCode == MinCode) return MinMeasurement;
            return MinMeasurement + (code - MinCode) * (MaxMeasurement - MinMeasurement) / (MaxCode - MinCode);
        }
    }
}
