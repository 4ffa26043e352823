namespace TView
{
    /// <summary>
    /// The current reading of one channel; ValueKnown is false when the sensor gives no signal.
    /// </summary>
    public class DeviceCurrentValue
    {
        public double Value { get; set; }
        public bool ValueKnown { get; set; }
        public AlarmLimit Alarm { get; set; } = AlarmLimit.NEITHER;
        public DeviceChannelType ChannelType { get; set; } = DeviceChannelType.DEVICE_CHANNEL_TYPE_UNKNOWN;
    }
}
