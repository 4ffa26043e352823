/*
 * Sends the current-readings query and builds a DeviceCurrent from the reply, reading lines in
 * order by a running counter. The reply holds the clock, the battery state and a ports header,
 * then for each port a header giving its channel count and one reading per channel. Malformed
 * lines add errors but parsing goes on, and CheckErrors runs before the result is returned. Finish
 * runs on every exit.
 */
using System;
using System.Collections.Generic;
using System.Globalization;

namespace TView
{
    /// <summary>
    /// The current readings: 'C', answered "Clock MM/DD/YY HH:MM:SS" (or "Clock unknown"),
    /// "Battery OK|LOW", "Ports n", then per port "Port p channels" and a line
    /// "&lt;num&gt;&lt;type&gt; value|none HIGH|LOW|NEITHER" per channel.
    /// </summary>
    public class DeviceComVersion2Current : DeviceComVersion2nInfo
    {
        private const int TIMEOUT = 3000;

        public DeviceComVersion2Current(DeviceComVersion2 device) : base(device)
        {
        }

        public override DeviceDownloadInfo Download(TViewStream stream, Cache<Type, DeviceDownloadInfo> cache)
        {
            Stream = stream;
            try
            {
                SendCommand("C");
                DeviceCurrent current = new DeviceCurrent();
                int line = 0;
                WaitForLine(line, TIMEOUT);
                string[] clock = Tokens.GetTokens(line);
                // Three tokens mean a date and time in tokens 1 and 2; "Clock unknown" is accepted
                // and leaves ClockKnown false, and any other first line is an error.
                if (clock.Length == 3 && clock[0] == "Clock")
                {
                    current.Clock = ParseDate(clock, 1);
                    current.ClockKnown = true;
                }
                else if (!(clock.Length == 2 && clock[0] == "Clock" && clock[1] == "unknown"))
                {
                    AddError("Expected line " + line + " to hold \"Clock MM/DD/YY HH:MM:SS\"\n");
                }
                // The counter advances in every case, so later lines keep their fixed positions.
                line++;
                string[] battery = ExpectLine(line++, "Battery", 2, TIMEOUT);
                // Only "LOW" changes the battery state; "OK" or any other token keeps the
                // DeviceCurrent's default.
                if (battery != null && battery[1] == "LOW") current.Battery = DeviceCurrent.BatteryState.LOW;
                string[] ports = ExpectLine(line++, "Ports", 2, TIMEOUT);
                int num_ports = ports == null ? 0 : Convert.ToInt32(ports[1]);
                for (int port = 0; port < num_ports; port++)
                {
                    List<DeviceCurrentValue> values = new List<DeviceCurrentValue>();
                    current.Values.Add(values);
                    string[] header = ExpectLine(line++, "Port", 3, TIMEOUT);
                    int num_channels = header == null ? 0 : Convert.ToInt32(header[2]);
                    for (int channel = 0; channel < num_channels; channel++)
                    {
                        WaitForLine(line, TIMEOUT);
                        string[] tokens = Tokens.GetTokens(line);
                        DeviceCurrentValue value = new DeviceCurrentValue();
                        AlarmLimit alarm;
                        // AlarmLimit must parse from the third token (e.g. "NEITHER"), or the
                        // whole line counts as malformed and the value keeps its defaults.
                        if (tokens.Length == 3 && Enum.TryParse(tokens[2], out alarm))
                        {
                            value.ChannelType = DeviceComVersion2AlarmInfo.ChannelTypeOf(tokens[0]);
                            // With "none", ValueKnown stays false and Value is not set, so
                            // plotting skips this channel.
                            value.ValueKnown = tokens[1] != "none";
                            if (value.ValueKnown) value.Value = Convert.ToDouble(tokens[1], CultureInfo.InvariantCulture);
                            value.Alarm = alarm;
                        }
                        else
                        {
                            AddError("Expected line " + line + " to hold \"<num><type> <value> <alarm>\"\n");
                        }
                        // The value is added even when the line was bad, keeping channel indexes
                        // aligned with the device's numbering.
                        values.Add(value);
                        line++;
                    }
                }
                CheckErrors();
                return current;
            }
            finally
            {
                Finish();
            }
        }
    }
}
