namespace TView
{
    /// <summary>
    /// Progress of a data download: samples received so far out of those asked for.
    /// </summary>
    public delegate void DeviceDownloadCallbackDelegate(int samples_done, int samples_total);
}
