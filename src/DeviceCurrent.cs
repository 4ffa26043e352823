using System;
using System.Collections.Generic;

namespace TView
{
    /// <summary>
    /// The device's current readings, one list of channel values per port, with its clock and
    /// battery state.
    /// </summary>
    public class DeviceCurrent : DeviceDownloadInfo
    {
        public enum BatteryState
        {
            OK,
            LOW
        }

        public DateTime Clock { get; set; }
        public bool ClockKnown { get; set; }
        public BatteryState Battery { get; set; } = BatteryState.OK;
        public List<List<DeviceCurrentValue>> Values { get; } = new List<List<DeviceCurrentValue>>();

        public int NumPorts()
        {
            return Values.Count;
        }

        public int NumChannels(int port)
        {
            return Values[port].Count;
        }

        public DeviceCurrentValue GetValue(int port, int channel)
        {
            return Values[port][channel];
        }
    }
}
