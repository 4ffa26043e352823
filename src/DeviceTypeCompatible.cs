namespace TView
{
    public static class DeviceTypeCompatible
    {
        /// <summary>
        /// Whether two device types are the same kind of device: TV2 and TV2N are; UNKNOWN matches
        /// only itself.
        /// </summary>
        public static bool Test(DeviceType a, DeviceType b)
        {
            return (a == b) || ((a != DeviceType.UNKNOWN) && (b != DeviceType.UNKNOWN));
        }
    }
}
