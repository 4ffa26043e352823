namespace TView
{
    /// <summary>
    /// Base type of everything a device operation returns.
    /// </summary>
    public class DeviceDownloadInfo
    {
    }
}
