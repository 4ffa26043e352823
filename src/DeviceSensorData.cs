using System;
using System.Collections.Generic;

namespace TView
{
    /// <summary>
    /// Stored samples of one port (a measurement per channel at each time), with the alarm and
    /// test records the device logged between them.
    /// </summary>
    public class DeviceSensorData : DeviceDownloadInfo
    {
        public int Port { get; }
        public DateTime Start { get; }
        public int NumSamples { get; }
        public List<DateTime> Times { get; } = new List<DateTime>();
        public List<double[]> Values { get; } = new List<double[]>();
        public List<(DateTime When, int Channel, AlarmLimit Limit, bool IsStart)> Alarms { get; } =
            new List<(DateTime When, int Channel, AlarmLimit Limit, bool IsStart)>();
        public List<(DateTime When, bool IsStart)> Tests { get; } = new List<(DateTime When, bool IsStart)>();

        public DeviceSensorData(int port, DateTime start, int num_samples)
        {
            Port = port;
            Start = start;
            NumSamples = num_samples;
        }

        public void Append(DeviceSensorData block)
        {
            Times.AddRange(block.Times);
            Values.AddRange(block.Values);
            Alarms.AddRange(block.Alarms);
            Tests.AddRange(block.Tests);
        }
    }
}
