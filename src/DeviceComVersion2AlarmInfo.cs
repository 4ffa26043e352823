/*
 * Sends the alarm query and parses its reply into a DeviceAlarmInfo, walking the reply line by
 * line with a running counter. The reply holds a ports header, then per port a header whose third
 * token gives the channel count, then one limit line per channel. Malformed channel lines add
 * errors but parsing goes on, and CheckErrors runs before the result is returned. Finish runs on
 * every exit.
 */
using System;
using System.Collections.Generic;
using System.Globalization;

namespace TView
{
    /// <summary>
    /// The alarm limits: 'A', answered "Ports n", then per port "Port p channels" and a line
    /// "&lt;num&gt;&lt;type&gt; low high" per channel ("none" where no limit is set).
    /// </summary>
    public class DeviceComVersion2AlarmInfo : DeviceComVersion2nInfo
    {
        private const int TIMEOUT = 3000;

        public DeviceComVersion2AlarmInfo(DeviceComVersion2 device) : base(device)
        {
        }

        public override DeviceDownloadInfo Download(TViewStream stream, Cache<Type, DeviceDownloadInfo> cache)
        {
            Stream = stream;
            try
            {
                SendCommand("A");
                DeviceAlarmInfo info = new DeviceAlarmInfo();
                int line = 0;
                string[] ports = ExpectLine(line++, "Ports", 2, TIMEOUT);
                // A missing or mismatched header (null from ExpectLine) leaves zero ports; a count
                // that is not a number makes Convert.ToInt32 throw.
                int num_ports = ports == null ? 0 : Convert.ToInt32(ports[1]);
                for (int port = 0; port < num_ports; port++)
                {
                    var channels = new List<(DeviceChannelType ChannelType, double? Low, double? High)>();
                    // The list is added before its lines are read, so Limits holds one entry per
                    // announced port even if later lines are bad.
                    info.Limits.Add(channels);
                    string[] header = ExpectLine(line++, "Port", 3, TIMEOUT);
                    int num_channels = header == null ? 0 : Convert.ToInt32(header[2]);
                    for (int channel = 0; channel < num_channels; channel++)
                    {
                        WaitForLine(line, TIMEOUT);
                        string[] tokens = Tokens.GetTokens(line);
                        if (tokens.Length != 3)
                        {
                            AddError("Expected line " + line + " to hold \"<num><type> <low> <high>\"\n");
                            // A placeholder keeps each channel at its own index in the port's
                            // list.
                            channels.Add((DeviceChannelType.DEVICE_CHANNEL_TYPE_UNKNOWN, null, null));
                        }
                        else
                        {
                            channels.Add((ChannelTypeOf(tokens[0]), Limit(tokens[1]), Limit(tokens[2])));
                        }
                        line++;
                    }
                }
                CheckErrors();
                return info;
            }
            finally
            {
                Finish();
            }
        }

        private static double? Limit(string token)
        {
            // Only the exact token "none" means no limit; numbers are read with the invariant
            // culture, so "-10.5" parses the same under any locale.
            if (token == "none") return null;
            return Convert.ToDouble(token, CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// The type letter after the channel number, as in the '?' listing: "1T", "2H", "3P".
        /// </summary>
        internal static DeviceChannelType ChannelTypeOf(string token)
        {
            // Leading digits are stripped, so "12T" becomes "T"; any other letter, or nothing
            // after the digits, maps to UNKNOWN.
            switch (token.TrimStart('0', '1', '2', '3', '4', '5', '6', '7', '8', '9'))
            {
                case "T": return DeviceChannelType.DEVICE_CHANNEL_TYPE_TEMPERATURE;
                case "H": return DeviceChannelType.DEVICE_CHANNEL_TYPE_HUMIDITY;
                case "P": return DeviceChannelType.DEVICE_CHANNEL_TYPE_PRESSURE;
                default: return DeviceChannelType.DEVICE_CHANNEL_TYPE_UNKNOWN;
            }
        }
    }
}
