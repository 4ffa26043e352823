/*
 * Sends the debug query and joins each reply line's tokens with single spaces into
 * DeviceDebugInfo.Text, one text line per reply line; Finish runs on every exit.
 */
using System;

namespace TView
{
    /// <summary>
    /// The device's debug text: 'G', answered with free text lines.
    /// </summary>
    public class DeviceComVersion2DebugInfo : DeviceComVersion2nInfo
    {
        private const int TIMEOUT = 3000;

        public DeviceComVersion2DebugInfo(DeviceComVersion2 device) : base(device)
        {
        }

        public override DeviceDownloadInfo Download(TViewStream stream, Cache<Type, DeviceDownloadInfo> cache)
        {
            Stream = stream;
            try
            {
                SendCommand("G");
                DeviceDebugInfo info = new DeviceDebugInfo();
                for (int line = 0; ; line++)
                {
                    WaitForLine(line, TIMEOUT);
                    // The reply carries no line count: reading ends at the first index that Tokens
                    // does not hold once WaitForLine has returned.
                    if (line >= Tokens.NumLines()) break;
                    info.Text += string.Join(" ", Tokens.GetTokens(line)) + Environment.NewLine;
                }
                return info;
            }
            finally
            {
                Finish();
            }
        }
    }
}
