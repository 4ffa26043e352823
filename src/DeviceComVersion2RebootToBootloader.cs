/*
 * Sends the bootloader command on its own connection and waits for the one-word reply "OK". If the
 * reply does not fit, CheckErrors throws; the connection is closed in either case.
 */
using System;

namespace TView
{
    /// <summary>
    /// Restarts the device into its bootloader: 'B', answered "OK".
    /// </summary>
    public class DeviceComVersion2RebootToBootloader : DeviceComVersion2nInfo
    {
        private const int TIMEOUT = 3000;

        public DeviceComVersion2RebootToBootloader(DeviceComVersion2 device) : base(device)
        {
        }

        public override DeviceDownloadInfo Download(TViewStream stream, Cache<Type, DeviceDownloadInfo> cache)
        {
            Stream = stream;
            try
            {
                SendCommand("B");
                ExpectLine(0, "OK", 1, TIMEOUT);
                CheckErrors();
                // The operation brings back no data, so callers get null.
                return null;
            }
            finally
            {
                Finish();
            }
        }
    }
}
