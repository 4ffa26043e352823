using System;
using System.Collections.Generic;

namespace TView
{
    /// <summary>
    /// The points of one channel of one port of a device, in the order they were added. Values
    /// are kept in the chart's units: temperatures in Celsius, humidity in %RH, pressures in
    /// hectopascals. Points may be added from another thread while a chart draws the curve.
    /// </summary>
    public class Curve
    {
        private readonly object _sync = new object();
        private readonly List<(DateTime Time, double Value)> _points = new List<(DateTime Time, double Value)>();

        /// <param name="name">the complete name of the curve (device, sensor and channel), shown
        /// in the legend and in the curve lists</param>
        public Curve(string name, int device_data_id, int port, DeviceChannelType channel_type)
        {
            Name = name;
            DeviceDataID = device_data_id;
            Port = port;
            ChannelType = channel_type;
        }

        public string Name { get; }
        public int DeviceDataID { get; }
        public int Port { get; }
        public DeviceChannelType ChannelType { get; }

        public int NumPoints
        {
            get { lock (_sync) { return _points.Count; } }
        }

        /// <summary>
        /// A device's measurement in the chart's units: the device reads pressures in inches of
        /// water.
        /// </summary>
        public static double FromDevice(DeviceChannelType type, double value)
        {
            return type == DeviceChannelType.DEVICE_CHANNEL_TYPE_PRESSURE ? Pressure.WaterColumnsToHectoPascals(value) : value;
        }

        public void AddPoint(DateTime time, double value)
        {
            lock (_sync)
            {
                _points.Add((time, value));
            }
        }

        /// <summary>
        /// A copy of the points, so the caller may go through them while points are added.
        /// </summary>
        public List<(DateTime Time, double Value)> GetPoints()
        {
            lock (_sync)
            {
                return new List<(DateTime Time, double Value)>(_points);
            }
        }
    }
}
