using System.Collections.Generic;

namespace TView
{
    /// <summary>
    /// The device's alarm limits, one list of channels per port; a null limit is not set.
    /// </summary>
    public class DeviceAlarmInfo : DeviceDownloadInfo
    {
        public List<List<(DeviceChannelType ChannelType, double? Low, double? High)>> Limits { get; } =
            new List<List<(DeviceChannelType ChannelType, double? Low, double? High)>>();
    }
}
