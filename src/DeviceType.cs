namespace TView
{
    /// <summary>
    /// The kind of device, as the device reports it.
    /// </summary>
    public enum DeviceType
    {
        UNKNOWN,
        TV2,
        TV2N
    }
}
