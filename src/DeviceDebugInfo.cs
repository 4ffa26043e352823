namespace TView
{
    /// <summary>
    /// The device's own debug text.
    /// </summary>
    public class DeviceDebugInfo : DeviceDownloadInfo
    {
        public string Text { get; set; } = "";
    }
}
