/*
 * Gives the display word for each channel kind, with a fallback for anything unrecognised.
 */
namespace TView
{
    public static class DeviceChannelTypeConvert
    {
        public static string Name(DeviceChannelType type)
        {
            switch (type)
            {
                case DeviceChannelType.DEVICE_CHANNEL_TYPE_TEMPERATURE: return "Temperature";
                case DeviceChannelType.DEVICE_CHANNEL_TYPE_HUMIDITY: return "Humidity";
                case DeviceChannelType.DEVICE_CHANNEL_TYPE_PRESSURE: return "Pressure";
                // Any value outside the three named kinds, UNKNOWN included, shows as "Unknown".
                default: return "Unknown";
            }
        }
    }
}
