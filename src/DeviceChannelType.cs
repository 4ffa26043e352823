/*
 * Channel kinds a port measures; UNKNOWN, being first, is the default.
 */
namespace TView
{
    public enum DeviceChannelType
    {
        DEVICE_CHANNEL_TYPE_UNKNOWN,
        DEVICE_CHANNEL_TYPE_TEMPERATURE,
        DEVICE_CHANNEL_TYPE_HUMIDITY,
        DEVICE_CHANNEL_TYPE_PRESSURE
    }
}
