namespace TView
{
    /// <summary>
    /// A device found on USB. Only named as a field type by the registration form: nothing finds
    /// USB devices.
    /// </summary>
    public class USBDeviceInfo
    {
    }
}
