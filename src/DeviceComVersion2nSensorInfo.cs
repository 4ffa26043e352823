/*
 * Reads a sensor report from a device over a TView stream into a DeviceSensorInfoList with one
 * entry per port, and can send a new sensor name to one port. Download returns a cached list when
 * one exists. Otherwise it loads the device info, opens the socket for an IP port stream, and
 * hands off to one of three line parsers chosen by the major firmware version. Each parser sends
 * '?', then walks the reply with one running line counter, matching fixed keywords and passing a
 * message to AddError for each expected line. The parsers close the socket in finally but never
 * open it, so they rely on Download having opened it.
 */
using System;
using System.Text;
using System.IO;

namespace TView
{
    /// <summary>
    /// Adds sensor-report parsing and sensor naming on top of the inherited Stream, Device, Tokens,
    /// Start, End, WaitForLine, AddError and CheckErrors members. Apart from assigning Stream, each
    /// method keeps its parse state in locals: the line counter, the list being filled and the
    /// pending error text. The parsers learn the port count and firmware version only through the
    /// DeviceInfo passed to them, so Download or Update must fetch it first.
    /// </summary>
    public class DeviceComVersion2nSensorInfo : DeviceComVersion2nInfo
    {
        public DeviceComVersion2nSensorInfo(DeviceComVersion2 device) : base(device) { }

        /// <summary>
        /// Entry point for a sensor download. The order matters: first the cache lookup, then the
        /// device info download, then opening the socket, and only then the firmware dispatch. The
        /// chosen parser sends the request, reads the reply, closes the socket and returns its
        /// list. Its result, cached or newly parsed, is returned unchanged, and the caller casts it
        /// to DeviceSensorInfoList.
        /// </summary>
        public override DeviceDownloadInfo Download(TViewStream stream, Cache<Type, DeviceDownloadInfo> cache)
        {
            DeviceInfo dev_info = null;

            // Stream is assigned before the cache lookup, so a cache hit still leaves this
            // instance bound to the stream it was given.
            Stream = stream;
            DeviceDownloadInfo cache_dev_info;
            // The cache is keyed by the DeviceSensorInfoList type, so it holds at most one sensor
            // list. On a hit nothing is sent to the device and no socket is opened. A parser adds
            // the entry only after a parse that finishes without an exception.
            if (cache.TryGetValue(typeof(DeviceSensorInfoList), out cache_dev_info))
                return cache_dev_info;

            // The device info download uses the same stream and cache. Its NumPorts sets how many
            // port blocks each parser reads, and its FirmwareVersion picks the parser below. The
            // -1 is passed through as it stands.
            DeviceComVersion2DeviceInfo di = new DeviceComVersion2DeviceInfo(Device, -1);
            dev_info = (DeviceInfo)di.Download(stream, cache);
            

            // open a new port
            if (stream.GetType() == typeof(TViewIPPortStream))
                ((TViewIPPortStream)Stream).OpenSocket();
            
            // Only the text before the first dot is compared. For example, "9.4" gives "9" and
            // goes to DownloadFirmware9, "10.2" gives "10", and a version with no dot such as "7"
            // is compared whole.
            String[] fversion = dev_info.FirmwareVersion.Split('.');
            // The comparison is an exact string match, so "10" selects this branch but "010" or
            // "1" fall through to the legacy parser.
            if (fversion[0].Equals("10"))
            {
                return DownloadFirmware10(stream, cache, dev_info);
            }
            else if (fversion[0].Equals("7")||fversion[0].Equals("9"))
            {
                // Major versions 7 and 9 share one parser. Their report has a Model line before
                // the Serial line, a calibration date, per-channel calibration points and an IIR
                // filter line for each channel.
                return DownloadFirmware9(stream, cache, dev_info);
            }
            else
            {
                // Every other major version, including any that does not parse as a number, uses
                // the legacy layout. It matches the 7/9 layout except that it checks ahead before
                // reading each sensor name line.
                return DownloadFirmwareLegacy(stream, cache, dev_info);
            }            

        }
        /// <summary>
        /// Parses the firmware 10 report. Per port the lines are: port number, then "No data" or
        /// "Serial &lt;s&gt;", channel count, sample period, store period, last date and time,
        /// start date and time. Each channel then has a type, Model, bits, max code, min code and
        /// units line, and new firmware adds one name line per port. On success the list is cached.
        /// A DeviceComParseException leaves the partly filled list uncached but still returned.
        /// </summary>
        public DeviceDownloadInfo DownloadFirmware10(TViewStream stream, Cache<Type, DeviceDownloadInfo> cache, DeviceInfo device_info)
        {
            // The same wait limit is passed to every WaitForLine call, so each line of the reply
            // gets its own allowance rather than sharing one budget for the whole report.
            int TIMEOUT = 3000;
            string error_string;
            // the return value
            DeviceSensorInfoList sensor_info_list = new DeviceSensorInfoList();
            // One slot per port reported by the device info. Each slot is filled at the top of its
            // loop pass. With zero ports the request is still sent, nothing is parsed and an empty
            // list is cached.
            sensor_info_list.SensorInfo = new DeviceSensorInfo[device_info.NumPorts];
            
            Stream = stream;
            
            try
            {
                // Send the character to download 
                Byte[] write_byte_list = new Byte[1];
                // Convert.ToByte on a char gives its code, so the request is the single ASCII byte
                // for '?'.
                write_byte_list[0] = Convert.ToByte('?');
                
                // Start sends the one-byte request. From here on the reply is read only through
                // Tokens, by line index and token index, after WaitForLine has confirmed that the
                // line has arrived.
                Start(write_byte_list, 1);
             
                // parsing header
                int line = 0;
                // The line counter is the only cursor into the reply. Every branch below must
                // advance it by exactly the number of lines it reads, because the next field is
                // read at whatever index the counter holds.
                int num_lines = Tokens.NumLines();

                // Ports are read strictly in order, and port_num picks the array slot. The number
                // the device prints for the port is kept in p_port_num, which is used only in
                // error text.
                for (int port_num = 0; port_num < device_info.NumPorts; port_num++)
                {
                    int p_port_num = port_num;
                    int num_chans = 0;

                    // init ret_val
                    sensor_info_list[port_num] = new DeviceSensorInfo();

                    // get port number
                    WaitForLine(line, TIMEOUT);

                    // Each field follows the same pattern: preset the message describing the
                    // expected line, clear it to "" only when the tokens match, then call AddError
                    // with it either way. CheckErrors at the end decides whether the parse failed.
                    error_string = "Expected line " + line + " to contain \"<port number>\" for port " + port_num + "\n";

                    if (Tokens.NumTokens(line) == 1)
                    {
                        // Convert.ToInt32 throws FormatException on a non-numeric token. That is
                        // not a DeviceComParseException, so it is logged and rethrown by the catch
                        // below.
                        p_port_num = Convert.ToInt32(Tokens.GetToken(line, 0));
                        error_string = "";
                    }

                    AddError(error_string);
                    line++;
                    bool no_data = false;

                    // get Serial Number
                    WaitForLine(line, TIMEOUT);

                    // A port with no sensor prints the two tokens "No" and "data" in place of its
                    // Serial line. The rest of that port's block is then absent from the reply.
                    error_string = "Expected line " + line + " to contain \"No data\" or \"Serial <string>\" for port " + p_port_num + "\n";

                    if (Tokens.NumTokens(line) == 2)
                    {
                        if (Tokens.GetToken(line, 0).CompareTo("No") == 0 &&
                            Tokens.GetToken(line, 1).CompareTo("data") == 0)
                        {
                            // In the no-data path the counter moves past the "No data" line, and
                            // AddError is not called for it. The next port's number is expected on
                            // the very next line.
                            sensor_info_list[port_num].Model = "";
                            line++;
                            no_data = true;
                        }
                        else if (Tokens.GetToken(line, 0).CompareTo("Serial") == 0)
                        {

                            // The serial number must be exactly one token. "Serial" followed by
                            // two words fails the two-token check, and the preset message is
                            // reported.
                            sensor_info_list[port_num].SerialNumber = Tokens.GetToken(line, 1);
                            error_string = "";
                        }

                    }

                    // Everything from here to the end of the port block is read only for a port
                    // with a sensor. The serial-line AddError is placed inside this branch for
                    // that reason.
                    if (no_data == false)
                    {
                        AddError(error_string);

                        line++;
                        // get number of channels
                        WaitForLine(line, TIMEOUT);

                        error_string = "Expected line " + line + " to contain \"<num> channels\" for port " + p_port_num + "\n";

                        if (Tokens.NumTokens(line) == 2)
                        {
                            if (Tokens.GetToken(line, 1).CompareTo("channels") == 0)
                            {
                                // If the channel-count line does not match, num_chans stays 0 and
                                // the channel loop below is skipped. The port then ends after its
                                // start time, or after its name line when isNewFirmware is true.
                                num_chans = Convert.ToInt32(Tokens.GetToken(line, 0));
                                error_string = "";
                            }
                        }

                        AddError(error_string);
                        line++;

                        // get Sample Period
                        WaitForLine(line, TIMEOUT);

                        error_string = "Expected line " + line + " to contain \"Sampled every <num> seconds\" for port " + p_port_num + "\n";

                        if (Tokens.NumTokens(line) == 4)
                        {
                            if (Tokens.GetToken(line, 0).CompareTo("Sampled") == 0 &&
                                Tokens.GetToken(line, 1).CompareTo("every") == 0 &&
                                Tokens.GetToken(line, 3).CompareTo("seconds") == 0)
                            {
                                // The sample period is the third of four tokens and must be an
                                // integer, so "Sampled every 60 seconds" gives 60. The store
                                // period line below is parsed the same way.
                                sensor_info_list[port_num].SamplePeriod = Convert.ToInt32(Tokens.GetToken(line, 2));
                                error_string = "";
                            }
                        }

                        AddError(error_string);

                        line++;

                        // get Store Period
                        WaitForLine(line, TIMEOUT);

                        error_string = "Expected line " + line + " to contain \"Stored every <num> seconds\" for port " +
                            p_port_num + "\n";

                        if (Tokens.NumTokens(line) == 4)
                        {
                            if (Tokens.GetToken(line, 0).CompareTo("Stored") == 0 &&
                                Tokens.GetToken(line, 1).CompareTo("every") == 0 &&
                                Tokens.GetToken(line, 3).CompareTo("seconds") == 0)
                            {
                                sensor_info_list[port_num].StorePeriod = Convert.ToInt32(Tokens.GetToken(line, 2));
                                error_string = "";
                            }
                        }

                        AddError(error_string);
                        line++;

                        // get Last Time
                        WaitForLine(line, TIMEOUT);

                        // The last time spans two lines, a date and then a time. The time line is
                        // read only when the date splits into three parts. If it does not, the
                        // counter is not advanced past a time line, so later fields are read from
                        // one line earlier.
                        error_string = "Expected line " + line + " to contain \"MM/DD/YY\" for port " + p_port_num + "\n";

                        if (Tokens.NumTokens(line) == 1)
                        {
                            // parse MM/DD/YY
                            String[] values = Tokens.GetToken(line, 0).Split('/');
                            if (values.GetLength(0) == 3)
                            {
                                // The two-digit year is offset by 2000. For example, "03/15/21"
                                // gives month 3, day 15 and year 2021.
                                int year = Convert.ToInt32(values[2]) + 2000;
                                int month = Convert.ToInt32(values[0]);
                                int day = Convert.ToInt32(values[1]);

                                line++;
                                WaitForLine(line, TIMEOUT);

                                error_string = "Expected line " + line + " to contain \"HH:MM:SS\" for port " + p_port_num + "\n";

                                if (Tokens.NumTokens(line) == 1)
                                {
                                    // parse HH:MM:SS
                                    String[] times = Tokens.GetToken(line, 0).Split(':');
                                    if (times.GetLength(0) == 3)
                                    {
                                        int hour = Convert.ToInt32(times[0]);
                                        int minute = Convert.ToInt32(times[1]);
                                        int second = Convert.ToInt32(times[2]);

                                        try
                                        {
                                            // DateTime throws ArgumentOutOfRangeException for an
                                            // impossible date such as month 13 or day 31 in April.
                                            // The catch then stores the fixed placeholder below
                                            // instead of failing the whole download.
                                            sensor_info_list[port_num].LastTime = new DateTime(year, month, day,
                                               hour, minute, second);
                                        }
                                        catch
                                        {
                                            sensor_info_list[port_num].LastTime = new DateTime(1111, 1, 1,
                                               1, 1, 1);
                                        }
                                        error_string = "";
                                    }
                                }

                                // A bad time line is reported here. The message is then cleared so
                                // that the outer AddError after this block adds nothing further
                                // for the date line, which did match.
                                AddError(error_string);
                                error_string = "";
                            }
                        }

                        AddError(error_string);
                        line++;

                        // get Start Time
                        WaitForLine(line, TIMEOUT);

                        // The start time uses the same two-line date and time layout as the last
                        // time, including the 2000 year offset and the placeholder date on an
                        // invalid value.
                        error_string = "Expected line " + line + " to contain \"MM/DD/YY\" for port " + p_port_num + "\n";

                        if (Tokens.NumTokens(line) == 1)
                        {
                            // parse MM/DD/YY
                            String[] values = Tokens.GetToken(line, 0).Split('/');
                            if (values.GetLength(0) == 3)
                            {
                                int year = Convert.ToInt32(values[2]) + 2000;
                                int month = Convert.ToInt32(values[0]);
                                int day = Convert.ToInt32(values[1]);

                                line++;
                                WaitForLine(line, TIMEOUT);

                                error_string = "Expected line " + line + " to contain \"HH:MM:SS\" for port " + p_port_num + "\n";

                                if (Tokens.NumTokens(line) == 1)
                                {
                                    // parse HH:MM:SS
                                    String[] times = Tokens.GetToken(line, 0).Split(':');
                                    if (times.GetLength(0) == 3)
                                    {
                                        int hour = Convert.ToInt32(times[0]);
                                        int minute = Convert.ToInt32(times[1]);
                                        int second = Convert.ToInt32(times[2]);

                                        try
                                        {
                                            sensor_info_list[port_num].StartTime = new DateTime(year, month, day,
                                               hour, minute, second);
                                        }
                                        catch
                                        {
                                            sensor_info_list[port_num].StartTime = new DateTime(1111, 1, 1,
                                               1, 1, 1);
                                        }
                                        error_string = "";
                                    }
                                }

                                AddError(error_string);
                                error_string = "";
                            }
                        }

                        AddError(error_string);

                        // Reads one block of lines per channel. The loop runs num_chans times no
                        // matter what channel numbers the type lines carry.
                        for (int channel_num = 0; channel_num < num_chans; channel_num++)
                        {
                            int channel_index = 0;
                            // The channel is added before its type line is read, so after the add
                            // the list holds channel_num + 1 entries. The number in the type token
                            // is then used as the index into that list.
                            sensor_info_list[port_num].Channels.Add(new DeviceSensorChannelInfo());

                            line++;

                            WaitForLine(line, TIMEOUT);

                            error_string = "Expected line " + line + " to contain \"<num><type>\" for port " + p_port_num +
                                " channel " + channel_num + "\n";

                            if (Tokens.NumTokens(line) == 1)
                            {
                                String tstr = Tokens.GetToken(line, 0);
                                int i;
                                // Leading digits form the 1-based channel number, and the rest of
                                // the token is the type letter. For example, "2H" gives
                                // channel_index 2 and tchar "H", which later selects Channels[1] as
                                // humidity. A token with no leading digits, or no trailing letter,
                                // leaves channel_index at 0. The bits, code and units lines that
                                // follow then write to Channels[0].
                                for (i = 0; i < tstr.Length; i++)
                                {
                                    if (!Char.IsDigit(tstr[i]))
                                    {
                                        break;
                                    }
                                    channel_index *= 10;
                                    channel_index += Convert.ToInt32(tstr[i]) - Convert.ToInt32('0');
                                }

                                // get the channel char
                                String tchar = tstr.Substring(i);
                                // The type is applied only when the token has at least one leading
                                // digit followed by some text. Letters other than T, H and P map
                                // to the unknown type, so "3X" gives Channels[2] the unknown type.
                                if (tchar != null && tchar.CompareTo("") != 0 && channel_index > 0)
                                {
                                    channel_index -= 1;
                                    if (tchar.CompareTo("T") == 0)
                                        sensor_info_list[port_num].Channels[channel_index].ChannelType =
                                        DeviceChannelType.DEVICE_CHANNEL_TYPE_TEMPERATURE;
                                    else if (tchar.CompareTo("H") == 0)
                                        sensor_info_list[port_num].Channels[channel_index].ChannelType =
                                        DeviceChannelType.DEVICE_CHANNEL_TYPE_HUMIDITY;
                                    else if (tchar.CompareTo("P") == 0)
                                        sensor_info_list[port_num].Channels[channel_index].ChannelType =
                                        DeviceChannelType.DEVICE_CHANNEL_TYPE_PRESSURE;
                                    else
                                        sensor_info_list[port_num].Channels[channel_index].ChannelType =
                                        DeviceChannelType.DEVICE_CHANNEL_TYPE_UNKNOWN;

                                    error_string = "";
                                }
                            }
                            AddError(error_string);

                            line++;

                            // get Model
                            WaitForLine(line, TIMEOUT);

                            error_string = "Expected line " + line + " to contain \"Model <num>\" for port " + p_port_num + "\n";

                            if (Tokens.NumTokens(line) >= 2)
                            {
                                // Model is stored on the port, not the channel, so each channel's
                                // Model line overwrites the previous one and the last channel
                                // wins. Each token after "Model" is prefixed with a space, so
                                // "Model AB 12" gives " AB 12".
                                if (Tokens.GetToken(line, 0).CompareTo("Model") == 0)
                                {
                                    sensor_info_list[port_num].Model = "";
                                    for (int k = 1; k < Tokens.NumTokens(line); k++)
                                        sensor_info_list[port_num].Model += " " + Tokens.GetToken(line, k);
                                    error_string = "";
                                }
                            }

                            AddError(error_string);

                            line++;

                            // get Bits and Signed/Unsigned
                            WaitForLine(line, TIMEOUT);

                            error_string = "Expected line " + line + " to contain \"<num> bits [un]signed\" for port " +
                                p_port_num + " channel " + channel_num + "\n";

                            // The line must have exactly three tokens, with the second equal to
                            // "bits" and the third equal to "signed" or "unsigned". For example,
                            // "12 bits signed" gives Bits 12 and Signed true.
                            if (Tokens.NumTokens(line) == 3)
                            {
                                if (Tokens.GetToken(line, 1).CompareTo("bits") == 0 &&
                                    (Tokens.GetToken(line, 2).CompareTo("signed") == 0 ||
                                    Tokens.GetToken(line, 2).CompareTo("unsigned") == 0))
                                {
                                    sensor_info_list[port_num].Channels[channel_index].Bits =
                                        Convert.ToInt32((Tokens.GetToken(line, 0)));

                                    if (Tokens.GetToken(line, 2).CompareTo("signed") == 0)
                                        sensor_info_list[port_num].Channels[channel_index].Signed = true;
                                    else
                                        sensor_info_list[port_num].Channels[channel_index].Signed = false;

                                    error_string = "";
                                }
                            }
                            AddError(error_string);

                            line++;

                            // get max code, should be 0x<code> <float>
                            WaitForLine(line, TIMEOUT);

                            error_string = "Expected line " + line + " to contain \"<hex> <float>\" for port " + p_port_num +
                                " channel " + channel_num + "\n";

                            if (Tokens.NumTokens(line) == 2)
                            {
                                // Convert.ToInt32 with base 16 accepts an optional 0x prefix. For
                                // a signed channel whose top bit is set, the code is sign-extended
                                // by subtracting 2 to the power Bits. With 12 bits, 0xFFF (4095)
                                // becomes 4095 - 4096 = -1 and 0x800 becomes -2048. This depends
                                // on the bits line having been parsed first for the same channel
                                // index.
                                sensor_info_list[port_num].Channels[channel_index].MaxCode =
                                    Convert.ToInt32(Tokens.GetToken(line, 0), 16);

                                // if ADC value is signed, convert to a negative value
                                if (sensor_info_list[port_num].Channels[channel_index].Signed &&
                                    ((sensor_info_list[port_num].Channels[channel_index].MaxCode) &
                                        (1 << (sensor_info_list[port_num].Channels[channel_index].Bits - 1))) != 0)
                                    sensor_info_list[port_num].Channels[channel_index].MaxCode = -(1 <<
                                        (sensor_info_list[port_num].Channels[channel_index].Bits)) + 
                                        sensor_info_list[port_num].Channels[channel_index].MaxCode;

                                sensor_info_list[port_num].Channels[channel_index].MaxMeasurement =
                                    Convert.ToDouble(Tokens.GetToken(line, 1));

                                error_string = "";
                            }

                            AddError(error_string);

                            line++;

                            // get min code, should be 0x<code> <float>
                            WaitForLine(line, TIMEOUT);

                            error_string = "Expected line " + line + " to contain \"<hex> <float>\" for port " + p_port_num +
                                " channel " + channel_num + "\n";

                            if (Tokens.NumTokens(line) == 2)
                            {
                                // The min code goes through the same hex parse and sign extension
                                // as the max code. For example, with 16 bits signed, 0x8000
                                // becomes 32768 - 65536 = -32768.
                                sensor_info_list[port_num].Channels[channel_index].MinCode =
                                    Convert.ToInt32(Tokens.GetToken(line, 0), 16);

                                // if ADC value is signed, convert to a negative value
                                if (sensor_info_list[port_num].Channels[channel_index].Signed &&
                                    ((sensor_info_list[port_num].Channels[channel_index].MinCode) &
                                        (1 << (sensor_info_list[port_num].Channels[channel_index].Bits - 1))) != 0)
                                    sensor_info_list[port_num].Channels[channel_index].MinCode = -(1 <<
                                        (sensor_info_list[port_num].Channels[channel_index].Bits)) + 
                                        sensor_info_list[port_num].Channels[channel_index].MinCode;

                                sensor_info_list[port_num].Channels[channel_index].MinMeasurement =
                                    Convert.ToDouble(Tokens.GetToken(line, 1));

                                error_string = "";
                            }

                            AddError(error_string);

                            line++;

                            // get units
                            WaitForLine(line, TIMEOUT);

                            error_string = "Expected line " + line + " to contain \"<units>\" for port " + p_port_num +
                                " channel " + channel_num + "\n";

                            // Units must be a single token, so "degC" is stored but "deg C" fails
                            // the count check and is reported.
                            if (Tokens.NumTokens(line) == 1)
                            {
                                sensor_info_list[port_num].Channels[channel_index].Units = Tokens.GetToken(line, 0);
                                error_string = "";
                            }
                            AddError(error_string);
                        }

                        // For new firmware one name line follows a port's channel blocks. The
                        // extra increment after it leaves the counter on the next port's number
                        // line.
                        if (isNewFirmware(device_info))
                        {
                            line++;
                            // get Sensor Names
                            WaitForLine(line, TIMEOUT);

                            error_string = "Expected line " + line + " to contain \"<name> name\" for port " + p_port_num + "\n";

                            // len is the index of the last token. A line with no tokens gives -1,
                            // so SensorName is left unset and the preset message is reported.
                            int len = Tokens.NumTokens(line) - 1;
                            if (len >= 0)
                            {
                                sensor_info_list[port_num].SensorName = "";
                                // A line that starts with "Default" and ends with "name" counts as
                                // an unset name. SensorName stays the empty string set just above,
                                // and the line is accepted.
                                if (Tokens.GetToken(line, 0).Equals("Default") && Tokens.GetToken(line, len).Equals("name"))
                                {
                                    error_string = "";
                                }
                                else
                                {
                                    // Any other name is rebuilt from its tokens joined by single
                                    // spaces. For example, tokens "Lab" and "Freezer" give "Lab
                                    // Freezer", and runs of spaces in the original line are not
                                    // preserved.
                                    for (int k = 0; k <= len; k++)
                                    {
                                        if (k > 0)
                                        {
                                            sensor_info_list[port_num].SensorName += " ";
                                        }
                                        sensor_info_list[port_num].SensorName += Tokens.GetToken(line, k);
                                    }

                                    error_string = "";
                                }
                            }
                            AddError(error_string);
                            line++;
                        }

                    }
                }
                // CheckErrors runs only after every port has been parsed, so all bad lines are
                // collected before the list is judged. The cache is written only if CheckErrors
                // and everything before it complete without throwing.
                CheckErrors();
                cache.Add(typeof(DeviceSensorInfoList), sensor_info_list);
            }
            catch (Exception e)
            {
                // The test compares exact types, so only a DeviceComParseException itself is
                // swallowed. Subclasses and all other exceptions, such as FormatException from a
                // conversion, are logged and rethrown.
                if (e.GetType() != typeof(DeviceComParseException))
                {
                    Debug.log("Unexpected exception caught: " + e.Message + Environment.NewLine + e.StackTrace);
                    throw;
                }
            }
            finally
            {
                // End and the socket close each have their own try, so a failure in End still lets
                // the socket close. Neither failure replaces an exception already on its way out.
                try
                {
                    End();
                }
                catch (Exception e)
                {
                    Debug.log("Unexpected exception caught: " + e.Message + Environment.NewLine + e.StackTrace);
                }

                try
                {
                    // Only an exact TViewIPPortStream has a socket to close. This pairs with the
                    // OpenSocket call in Download.
                    if (Stream.GetType() == typeof(TViewIPPortStream))
                        ((TViewIPPortStream)Stream).CloseSocket();
                }
                catch (Exception e)
                {
                    Debug.log("Unexpected exception caught: " + e.Message + Environment.NewLine + e.StackTrace);
                }
            }

            // Reached after success or after a swallowed parse exception. In the second case the
            // list may hold null slots for ports that were never reached, or fields left at their
            // defaults.
            return sensor_info_list;
        }

        /// <summary>
        /// Parses the firmware 7 and 9 report. Per port the lines are: port number, "No data" or
        /// Model, Serial, channel count and a calibration line. A first channel pass reads
        /// calibration points, then come sample period, store period, last time and start time. A
        /// second channel pass then reads type, bits, codes, units, filter and, for new firmware, a
        /// name for each channel. Caching and error handling match DownloadFirmware10.
        /// </summary>
        public DeviceDownloadInfo DownloadFirmware9(TViewStream stream, Cache<Type, DeviceDownloadInfo> cache, DeviceInfo device_info)
        {
            int TIMEOUT = 3000;
            string error_string;
            // the return value
            DeviceSensorInfoList sensor_info_list = new DeviceSensorInfoList();
            sensor_info_list.SensorInfo = new DeviceSensorInfo[device_info.NumPorts];

            Stream = stream;

            try
            {
                // Send the character to download 
                Byte[] write_byte_list = new Byte[1];
                write_byte_list[0] = Convert.ToByte('?');

                sensor_info_list = new DeviceSensorInfoList();
                sensor_info_list.SensorInfo = new DeviceSensorInfo[device_info.NumPorts];
               
                Start(write_byte_list, 1);

                // parsing header
                int line = 0;
                int num_lines = Tokens.NumLines();

                for (int port_num = 0; port_num < device_info.NumPorts; port_num++)
                {
                    int p_port_num = port_num;
                    int num_chans = 0;

                    // init ret_val
                    sensor_info_list[port_num] = new DeviceSensorInfo();

                    // get port number
                    WaitForLine(line, TIMEOUT);

                    error_string = "Expected line " + line + " to contain \"<port number>\" for port " + port_num + "\n";

                    if (Tokens.NumTokens(line) == 1)
                    {
                        p_port_num = Convert.ToInt32(Tokens.GetToken(line, 0));
                        error_string = "";
                    }

                    AddError(error_string);
                    bool no_sensor = false;

                    line++;

                    // get Model Name
                    WaitForLine(line, TIMEOUT);

                    error_string = "Expected line " + line + " to contain \"No data\" or \"Model <string>\" for port " +
                        p_port_num + "\n";

                    // The Model line needs at least two tokens, so a model name may contain
                    // spaces. "No data" is tested first, so a model literally named "data" after
                    // "No" would be taken as an empty port.
                    if (Tokens.NumTokens(line) >= 2)
                    {
                        if (Tokens.GetToken(line, 0).CompareTo("No") == 0 &&
                            Tokens.GetToken(line, 1).CompareTo("data") == 0)
                        {
                            // An empty port skips its whole block. Since the end-of-port increment
                            // sits inside the sensor branch, this single increment alone moves the
                            // counter past the "No data" line.
                            sensor_info_list[port_num].Model = "";
                            line++;
                            no_sensor = true;
                        }
                        else if (Tokens.GetToken(line, 0).CompareTo("Model") == 0)
                        {
                            sensor_info_list[port_num].Model = "";
                            for (int k = 1; k < Tokens.NumTokens(line); k++)
                                sensor_info_list[port_num].Model += " " + Tokens.GetToken(line, k);
                            error_string = "";
                        }
                    }

                    if (no_sensor == false)
                    {
                        AddError(error_string);

                        line++;

                        // get Serial Number
                        WaitForLine(line, TIMEOUT);

                        // The expected line here is "Serial <s>", with exactly two tokens, after
                        // the Model line. The preset text is only what gets reported when it does
                        // not match.
                        error_string = "Expected line " + line + " to contain \"Model <string>\" for port " + p_port_num + "\n";

                        if (Tokens.NumTokens(line) == 2)
                        {
                            if (Tokens.GetToken(line, 0).CompareTo("Serial") == 0)
                            {
                                sensor_info_list[port_num].SerialNumber = Tokens.GetToken(line, 1);
                                error_string = "";
                            }

                        }

                        AddError(error_string);

                        line++;

                        // get number of channels
                        WaitForLine(line, TIMEOUT);

                        error_string = "Expected line " + line + " to contain \"<num> channels\" for port " + p_port_num + "\n";

                        if (Tokens.NumTokens(line) == 2)
                        {
                            if (Tokens.GetToken(line, 1).CompareTo("channels") == 0)
                            {
                                num_chans = Convert.ToInt32(Tokens.GetToken(line, 0));
                                error_string = "";
                            }
                        }

                        AddError(error_string);

                        line++;

                        // get Calibration Time
                        WaitForLine(line, TIMEOUT);

                        // The calibration line is one line of three tokens, unlike the two-line
                        // last and start times. For example, "Calibrated 03/15/21 10:30:00" gives
                        // date parts 03/15/21 and time parts 10:30:00.
                        error_string = "Expected line " + line + " to contain \"Calibrated MM/DD/YY HH:MM:SS\" for port " +
                            p_port_num + "\n";

                        if (Tokens.NumTokens(line) == 3)
                        {
                            if (Tokens.GetToken(line, 0).CompareTo("Calibrated") == 0)
                            {
                                // parse MM/DD/YY
                                String[] date_values = Tokens.GetToken(line, 1).Split('/');
                                // parse HH:MM:SS
                                String[] time_values = Tokens.GetToken(line, 2).Split(':');

                                if (date_values.GetLength(0) == 3 &&
                                    time_values.GetLength(0) == 3)
                                {
                                    // The year is used as sent, with no 2000 added, so "21"
                                    // becomes year 21 in DateTime.
                                    int year = Convert.ToInt32(date_values[2]);
                                    int month = Convert.ToInt32(date_values[0]);
                                    int day = Convert.ToInt32(date_values[1]);

                                    // When every part is zero or negative, for example "00/00/00
                                    // 00:00:00", the port is marked with CalibrationNone instead
                                    // of getting a date. A mix such as year 0 with month 5 still
                                    // goes to DateTime, which throws on year 0, so the placeholder
                                    // date is used.
                                    int hour = Convert.ToInt32(time_values[0]);
                                    int minute = Convert.ToInt32(time_values[1]);
                                    int second = Convert.ToInt32(time_values[2]);

                                    // if no value is positive, there is no known calibration
                                    if ((year > 0) || (month > 0) || (day > 0) ||
                                        (hour > 0) || (minute > 0) || (second > 0))
                                    {
                                        try
                                        {
                                            sensor_info_list[port_num].Calibrated = new DateTime(year, month, day,
                                                hour, minute, second);
                                        }
                                        catch
                                        {
                                            sensor_info_list[port_num].Calibrated = new DateTime(1111, 1, 1,
                                                 1, 1, 1);
                                        }
                                    }
                                    else
                                        sensor_info_list[port_num].CalibrationNone();

                                    error_string = "";
                                }
                            }
                        }

                        AddError(error_string);

                        // The first channel pass creates every channel on the port. Each channel
                        // gets a "<n> points" line followed by n pairs of Measured and Actual
                        // lines. The second pass below fills in these same channel objects.
                        for (int channel_num = 0; channel_num < num_chans; channel_num++)
                        {
                            int num_points = 0;
                            DeviceSensorChannelInfo temp_sci = new DeviceSensorChannelInfo();

                            line++;
                            WaitForLine(line, TIMEOUT);

                            error_string = "Expected line " + line + " to contain \"<num> points\" for port " + p_port_num +
                                " channel " + channel_num + "\n";
                            if (Tokens.NumTokens(line) == 2)
                            {
                                if (Tokens.GetToken(line, 1).CompareTo("points") == 0)
                                {
                                    num_points = Convert.ToInt32(Tokens.GetToken(line, 0));
                                    error_string = "";
                                }
                            }
                            AddError(error_string);

                            // CalibrationKnown is set for every channel that gets this far, even
                            // one with zero points or a points line that did not match, and even
                            // when the port was marked CalibrationNone.
                            temp_sci.CalibrationKnown = true;

                            // Each point takes two lines, so "3 points" reads six lines. A
                            // Measured line that does not match still adds the point, with
                            // Measured left at its default.
                            for (int point_num = 0; point_num < num_points; point_num++)
                            {
                                DeviceSensorCalibrationPoint temp_scp = new DeviceSensorCalibrationPoint();

                                line++;
                                WaitForLine(line, TIMEOUT);

                                error_string = "Expected line " + line + " to contain \"Measured <float>\" for port " +
                                    p_port_num + " channel " + channel_num + " point " + point_num + "\n";

                                if (Tokens.NumTokens(line) == 2)
                                {
                                    if (Tokens.GetToken(line, 0).CompareTo("Measured") == 0)
                                    {
                                        temp_scp.Measured = Convert.ToDouble(Tokens.GetToken(line, 1));
                                        error_string = "";
                                    }
                                }
                                AddError(error_string);

                                line++;
                                WaitForLine(line, TIMEOUT);

                                error_string = "Expected line " + line + " to contain \"Actual <float>\" for port " + p_port_num +
                                " channel " + channel_num + " point " + point_num + "\n";

                                if (Tokens.NumTokens(line) == 2)
                                {
                                    if (Tokens.GetToken(line, 0).CompareTo("Actual") == 0)
                                    {
                                        temp_scp.Actual = Convert.ToDouble(Tokens.GetToken(line, 1));
                                        error_string = "";
                                    }
                                }

                                AddError(error_string);

                                // The point is added after both lines are read, whether or not
                                // they matched, so a channel always gets num_points entries.
                                temp_sci.CalibrationPoints.Add(temp_scp);
                            }

                            sensor_info_list[port_num].Channels.Add(temp_sci);
                        }

                        // Moves from the last calibration line to the sample period line. This
                        // works because every line read above is consumed by a pre-increment.
                        line++;

                        // get Sample Period
                        WaitForLine(line, TIMEOUT);

                        error_string = "Expected line " + line + " to contain \"Sampled every <num> seconds\" for port " +
                            p_port_num + "\n";

                        if (Tokens.NumTokens(line) == 4)
                        {
                            if (Tokens.GetToken(line, 0).CompareTo("Sampled") == 0 &&
                                Tokens.GetToken(line, 1).CompareTo("every") == 0 &&
                                Tokens.GetToken(line, 3).CompareTo("seconds") == 0)
                            {
                                sensor_info_list[port_num].SamplePeriod = Convert.ToInt32(Tokens.GetToken(line, 2));
                                error_string = "";
                            }
                        }

                        AddError(error_string);

                        line++;

                        // get Store Period
                        WaitForLine(line, TIMEOUT);

                        error_string = "Expected line " + line + " to contain \"Stored every <num> seconds\" for port " +
                            p_port_num + "\n";

                        if (Tokens.NumTokens(line) == 4)
                        {
                            if (Tokens.GetToken(line, 0).CompareTo("Stored") == 0 &&
                                Tokens.GetToken(line, 1).CompareTo("every") == 0 &&
                                Tokens.GetToken(line, 3).CompareTo("seconds") == 0)
                            {
                                sensor_info_list[port_num].StorePeriod = Convert.ToInt32(Tokens.GetToken(line, 2));
                                error_string = "";
                            }
                        }

                        AddError(error_string);

                        line++;

                        // get Last Time
                        WaitForLine(line, TIMEOUT);

                        error_string = "Expected line " + line + " to contain \"MM/DD/YY\" for port " + p_port_num + "\n";

                        if (Tokens.NumTokens(line) == 1)
                        {
                            // parse MM/DD/YY
                            String[] values = Tokens.GetToken(line, 0).Split('/');
                            if (values.GetLength(0) == 3)
                            {
                                int year = Convert.ToInt32(values[2]) + 2000;
                                int month = Convert.ToInt32(values[0]);
                                int day = Convert.ToInt32(values[1]);

                                line++;
                                WaitForLine(line, TIMEOUT);

                                error_string = "Expected line " + line + " to contain \"HH:MM:SS\" for port " + p_port_num + "\n";

                                if (Tokens.NumTokens(line) == 1)
                                {
                                    // parse HH:MM:SS
                                    String[] times = Tokens.GetToken(line, 0).Split(':');
                                    if (times.GetLength(0) == 3)
                                    {
                                        int hour = Convert.ToInt32(times[0]);
                                        int minute = Convert.ToInt32(times[1]);
                                        int second = Convert.ToInt32(times[2]);

                                        try
                                        {
                                            sensor_info_list[port_num].LastTime = new DateTime(year, month, day,
                                               hour, minute, second);
                                        }
                                        catch
                                        {
                                            sensor_info_list[port_num].LastTime = new DateTime(1111, 1, 1,
                                                1, 1, 1);
                                        }
                                        error_string = "";
                                    }
                                }

                                AddError(error_string);
                                error_string = "";
                            }
                        }

                        AddError(error_string);
                        line++;

                        // get Start Time
                        WaitForLine(line, TIMEOUT);

                        error_string = "Expected line " + line + " to contain \"MM/DD/YY\" for port " + p_port_num + "\n";

                        if (Tokens.NumTokens(line) == 1)
                        {
                            // parse MM/DD/YY
                            String[] values = Tokens.GetToken(line, 0).Split('/');
                            if (values.GetLength(0) == 3)
                            {
                                int year = Convert.ToInt32(values[2]) + 2000;
                                int month = Convert.ToInt32(values[0]);
                                int day = Convert.ToInt32(values[1]);

                                line++;
                                WaitForLine(line, TIMEOUT);

                                error_string = "Expected line " + line + " to contain \"HH:MM:SS\" for port " + p_port_num + "\n";

                                if (Tokens.NumTokens(line) == 1)
                                {
                                    // parse HH:MM:SS
                                    String[] times = Tokens.GetToken(line, 0).Split(':');
                                    if (times.GetLength(0) == 3)
                                    {
                                        int hour = Convert.ToInt32(times[0]);
                                        int minute = Convert.ToInt32(times[1]);
                                        int second = Convert.ToInt32(times[2]);

                                        try
                                        {
                                            sensor_info_list[port_num].StartTime = new DateTime(year, month, day,
                                               hour, minute, second);
                                        }
                                        catch
                                        {
                                            sensor_info_list[port_num].StartTime = new DateTime(1111, 1, 1,
                                                 1, 1, 1);
                                        }
                                        error_string = "";
                                    }
                                }

                                AddError(error_string);
                                error_string = "";
                            }
                        }

                        AddError(error_string);

                        // The second pass does not add channels. It looks up the channels from the
                        // first pass by the number in each type token, so "2H" updates the second
                        // channel even if it appears first. A token without a number leaves
                        // channel_index at 0, and the lines that follow update the first channel.
                        for (int channel_num = 0; channel_num < num_chans; channel_num++)
                        {
                            int channel_index = 0;

                            line++;

                            WaitForLine(line, TIMEOUT);

                            error_string = "Expected line " + line + " to contain \"<num><type>\" for port " + p_port_num +
                                " channel " + channel_num + "\n";

                            if (Tokens.NumTokens(line) == 1)
                            {
                                String tstr = Tokens.GetToken(line, 0);
                                int i;
                                for (i = 0; i < tstr.Length; i++)
                                {
                                    if (!Char.IsDigit(tstr[i]))
                                    {
                                        break;
                                    }
                                    channel_index *= 10;
                                    channel_index += Convert.ToInt32(tstr[i]) - Convert.ToInt32('0');
                                }

                                // get the channel char
                                String tchar = tstr.Substring(i);
                                if (tchar != null && tchar.CompareTo("") != 0 && channel_index > 0)
                                {
                                    channel_index -= 1;
                                    if (tchar.CompareTo("T") == 0)
                                        sensor_info_list[port_num].Channels[channel_index].ChannelType =
                                            DeviceChannelType.DEVICE_CHANNEL_TYPE_TEMPERATURE;
                                    else if (tchar.CompareTo("H") == 0)
                                        sensor_info_list[port_num].Channels[channel_index].ChannelType =
                                            DeviceChannelType.DEVICE_CHANNEL_TYPE_HUMIDITY;
                                    else if (tchar.CompareTo("P") == 0)
                                        sensor_info_list[port_num].Channels[channel_index].ChannelType =
                                            DeviceChannelType.DEVICE_CHANNEL_TYPE_PRESSURE;
                                    else
                                        sensor_info_list[port_num].Channels[channel_index].ChannelType =
                                            DeviceChannelType.DEVICE_CHANNEL_TYPE_UNKNOWN;

                                    error_string = "";
                                }
                            }
                            AddError(error_string);

                            line++;

                            // get Bits and Signed/Unsigned
                            WaitForLine(line, TIMEOUT);

                            error_string = "Expected line " + line + " to contain \"<num> bits [un]signed\" for port " +
                                p_port_num + " channel " + channel_num + "\n";

                            if (Tokens.NumTokens(line) == 3)
                            {
                                if (Tokens.GetToken(line, 1).CompareTo("bits") == 0 &&
                                    (Tokens.GetToken(line, 2).CompareTo("signed") == 0 ||
                                    Tokens.GetToken(line, 2).CompareTo("unsigned") == 0))
                                {
                                    sensor_info_list[port_num].Channels[channel_index].Bits =
                                        Convert.ToInt32((Tokens.GetToken(line, 0)));

                                    if (Tokens.GetToken(line, 2).CompareTo("signed") == 0)
                                        sensor_info_list[port_num].Channels[channel_index].Signed = true;
                                    else
                                        sensor_info_list[port_num].Channels[channel_index].Signed = false;

                                    error_string = "";
                                }
                            }
                            AddError(error_string);

                            line++;

                            // get max code, should be 0x<code> <float>
                            WaitForLine(line, TIMEOUT);

                            error_string = "Expected line " + line + " to contain \"<hex> <float>\" for port " + p_port_num +
                                " channel " + channel_num + "\n";

                            if (Tokens.NumTokens(line) == 2)
                            {
                                sensor_info_list[port_num].Channels[channel_index].MaxCode =
                                    Convert.ToInt32(Tokens.GetToken(line, 0), 16);

                                // if ADC value is signed, convert to a negative value
                                if (sensor_info_list[port_num].Channels[channel_index].Signed &&
                                    ((sensor_info_list[port_num].Channels[channel_index].MaxCode) &
                                        (1 << (sensor_info_list[port_num].Channels[channel_index].Bits - 1))) != 0)
                                    sensor_info_list[port_num].Channels[channel_index].MaxCode = -(1 <<
                                        (sensor_info_list[port_num].Channels[channel_index].Bits)) +
                                        sensor_info_list[port_num].Channels[channel_index].MaxCode;

                                sensor_info_list[port_num].Channels[channel_index].MaxMeasurement =
                                    Convert.ToDouble(Tokens.GetToken(line, 1));

                                error_string = "";
                            }

                            AddError(error_string);

                            line++;

                            // get min code, should be 0x<code> <float>
                            WaitForLine(line, TIMEOUT);

                            error_string = "Expected line " + line + " to contain \"<hex> <float>\" for port " + p_port_num +
                                " channel " + channel_num + "\n";

                            if (Tokens.NumTokens(line) == 2)
                            {
                                sensor_info_list[port_num].Channels[channel_index].MinCode =
                                    Convert.ToInt32(Tokens.GetToken(line, 0), 16);

                                // if ADC value is signed, convert to a negative value
                                if (sensor_info_list[port_num].Channels[channel_index].Signed &&
                                    ((sensor_info_list[port_num].Channels[channel_index].MinCode) &
                                        (1 << (sensor_info_list[port_num].Channels[channel_index].Bits - 1))) != 0)
                                    sensor_info_list[port_num].Channels[channel_index].MinCode = -(1 <<
                                        (sensor_info_list[port_num].Channels[channel_index].Bits)) +
                                        sensor_info_list[port_num].Channels[channel_index].MinCode;

                                sensor_info_list[port_num].Channels[channel_index].MinMeasurement =
                                    Convert.ToDouble(Tokens.GetToken(line, 1));

                                error_string = "";
                            }

                            AddError(error_string);

                            line++;

                            // get units
                            WaitForLine(line, TIMEOUT);

                            error_string = "Expected line " + line + " to contain \"<units>\" for port " + p_port_num +
                                " channel " + channel_num + "\n";

                            if (Tokens.NumTokens(line) == 1)
                            {
                                sensor_info_list[port_num].Channels[channel_index].Units = Tokens.GetToken(line, 0);
                                error_string = "";
                            }
                            AddError(error_string);

                            line++;

                            // get sensor filter string
                            WaitForLine(line, TIMEOUT);

                            error_string = "Expected line " + line + " to contain \"IIR filter <num>% last output\" for port " +
                                p_port_num + " channel " + channel_num + "\n";

                            // The filter line must have exactly five tokens, with the third
                            // holding the value. The stored string is rebuilt around that token,
                            // so "IIR filter 50% last output" is stored as written, but with
                            // single spaces.
                            if (Tokens.NumTokens(line) == 5)
                            {
                                if (Tokens.GetToken(line, 0).CompareTo("IIR") == 0 &&
                                    Tokens.GetToken(line, 1).CompareTo("filter") == 0 &&
                                    Tokens.GetToken(line, 3).CompareTo("last") == 0 &&
                                    Tokens.GetToken(line, 4).CompareTo("output") == 0)
                                {
                                    sensor_info_list[port_num].Channels[channel_index].Filter = "IIR filter " +
                                        Tokens.GetToken(line, 2) + " last output";

                                    error_string = "";
                                }
                            }

                            AddError(error_string);
                            // Here the name line follows each channel's filter line rather than
                            // the port. Since SensorName belongs to the port, each channel's line
                            // overwrites the last, and the final channel's name is kept.
                            if (isNewFirmware(device_info))
                            {
                                line++;

                                // get Sensor Names
                                WaitForLine(line, TIMEOUT);

                                error_string = "Expected line " + line + " to contain \"<name> name\" for port " + p_port_num +
                                    " channel " + channel_num + "\n";

                                int len = Tokens.NumTokens(line) - 1;
                                if (len >= 0)
                                {
                                    sensor_info_list[port_num].SensorName = "";
                                    if (Tokens.GetToken(line, 0).Equals("Default") && Tokens.GetToken(line, len).Equals("name"))
                                    {
                                        error_string = "";
                                    }
                                    else
                                    {
                                        for (int k = 0; k <= len; k++)
                                        {
                                            if (k > 0)
                                            {
                                                sensor_info_list[port_num].SensorName += " ";
                                            }
                                            sensor_info_list[port_num].SensorName += Tokens.GetToken(line, k);
                                        }

                                        error_string = "";
                                    }
                                }
                                AddError(error_string);
                            }
                        }
                        // Steps past the last line of the port block so the next pass finds its
                        // port number line. It is inside the sensor branch, because the "No data"
                        // path has already advanced the counter.
                        line++;
                    }
                }
                CheckErrors();
                cache.Add(typeof(DeviceSensorInfoList), sensor_info_list);
            }
            catch (Exception e)
            {
                if (e.GetType() != typeof(DeviceComParseException))
                {
                    Debug.log("Unexpected exception caught: " + e.Message + Environment.NewLine + e.StackTrace);
                    throw;
                }
            }
            finally
            {
                try
                {
                    End();
                }
                catch (Exception e)
                {
                    Debug.log("Unexpected exception caught: " + e.Message + Environment.NewLine + e.StackTrace);
                }

                try
                {
                    if (Stream.GetType() == typeof(TViewIPPortStream))
                        ((TViewIPPortStream)Stream).CloseSocket();
                }
                catch (Exception e)
                {
                    Debug.log("Unexpected exception caught: " + e.Message + Environment.NewLine + e.StackTrace);
                }
            }

            return sensor_info_list;
        }

        /// <summary>
        /// Parses the older report, whose layout matches the firmware 7 and 9 layout. The
        /// difference is that before each channel's name line it looks ahead at lines already
        /// received and skips the name when the next line is missing or begins with "2H". Caching
        /// and error handling match the other parsers.
        /// </summary>
        public DeviceDownloadInfo DownloadFirmwareLegacy(TViewStream stream, Cache<Type, DeviceDownloadInfo> cache, DeviceInfo device_info)
        {
            int TIMEOUT = 3000;
            string error_string;
            // the return value
            DeviceSensorInfoList sensor_info_list = new DeviceSensorInfoList();
            sensor_info_list.SensorInfo = new DeviceSensorInfo[device_info.NumPorts];

            Stream = stream;

            try
            {
                // Send the character to download 
                Byte[] write_byte_list = new Byte[1];
                write_byte_list[0] = Convert.ToByte('?');

                sensor_info_list = new DeviceSensorInfoList();
                sensor_info_list.SensorInfo = new DeviceSensorInfo[device_info.NumPorts];
                
                Start(write_byte_list, 1);

                // parsing header
                int line = 0;
                int num_lines = Tokens.NumLines();

                for (int port_num = 0; port_num < device_info.NumPorts; port_num++)
                {
                    int p_port_num = port_num;
                    int num_chans = 0;

                    // init ret_val
                    sensor_info_list[port_num] = new DeviceSensorInfo();

                    // get port number
                    WaitForLine(line, TIMEOUT);

                    error_string = "Expected line " + line + " to contain \"<port number>\" for port " + port_num + "\n";

                    if (Tokens.NumTokens(line) == 1)
                    {
                        p_port_num = Convert.ToInt32(Tokens.GetToken(line, 0));
                        error_string = "";
                    }

                    AddError(error_string);

                    line++;
                    // no_sensor is declared after the port number line is consumed. It only
                    // controls whether the rest of the port block is read.
                    bool no_sensor = false;

                    // get Model Name
                    WaitForLine(line, TIMEOUT);

                    error_string = "Expected line " + line + " to contain \"No data\" or \"Model <string>\" for port " +
                        p_port_num + "\n";

                    if (Tokens.NumTokens(line) >= 2)
                    {
                        if (Tokens.GetToken(line, 0).CompareTo("No") == 0 &&
                            Tokens.GetToken(line, 1).CompareTo("data") == 0)
                        {
                            sensor_info_list[port_num].Model = "";
                            line++;
                            no_sensor = true;
                        }
                        else if (Tokens.GetToken(line, 0).CompareTo("Model") == 0)
                        {
                            // The model is rebuilt with a space before each token, so "Model T
                            // 100" gives " T 100", as in the other parsers.
                            sensor_info_list[port_num].Model = "";
                            for (int k = 1; k < Tokens.NumTokens(line); k++)
                            {
                                sensor_info_list[port_num].Model += " " + Tokens.GetToken(line, k);
                            }
                                
                            error_string = "";
                        }
                    }

                   

                    if (no_sensor == false)
                    {
                        AddError(error_string);

                        line++;

                        // get Serial Number
                        WaitForLine(line, TIMEOUT);

                        error_string = "Expected line " + line + " to contain \"Model <string>\" for port " + p_port_num + "\n";

                        if (Tokens.NumTokens(line) == 2)
                        {
                            if (Tokens.GetToken(line, 0).CompareTo("Serial") == 0)
                            {
                                sensor_info_list[port_num].SerialNumber = Tokens.GetToken(line, 1);
                                error_string = "";
                            }

                        }

                        AddError(error_string);

                        line++;

                        // get number of channels
                        WaitForLine(line, TIMEOUT);

                        error_string = "Expected line " + line + " to contain \"<num> channels\" for port " + p_port_num + "\n";

                        if (Tokens.NumTokens(line) == 2)
                        {
                            if (Tokens.GetToken(line, 1).CompareTo("channels") == 0)
                            {
                                num_chans = Convert.ToInt32(Tokens.GetToken(line, 0));
                                error_string = "";
                            }
                        }

                        AddError(error_string);

                        line++;

                        // get Calibration Time
                        WaitForLine(line, TIMEOUT);

                        error_string = "Expected line " + line + " to contain \"Calibrated MM/DD/YY HH:MM:SS\" for port " +
                            p_port_num + "\n";

                        if (Tokens.NumTokens(line) == 3)
                        {
                            if (Tokens.GetToken(line, 0).CompareTo("Calibrated") == 0)
                            {
                                // parse MM/DD/YY
                                String[] date_values = Tokens.GetToken(line, 1).Split('/');
                                // parse HH:MM:SS
                                String[] time_values = Tokens.GetToken(line, 2).Split(':');

                                if (date_values.GetLength(0) == 3 &&
                                    time_values.GetLength(0) == 3)
                                {
                                    int year = Convert.ToInt32(date_values[2]);
                                    int month = Convert.ToInt32(date_values[0]);
                                    int day = Convert.ToInt32(date_values[1]);

                                    int hour = Convert.ToInt32(time_values[0]);
                                    int minute = Convert.ToInt32(time_values[1]);
                                    int second = Convert.ToInt32(time_values[2]);

                                    // if no value is positive, there is no known calibration
                                    if ((year > 0) || (month > 0) || (day > 0) ||
                                        (hour > 0) || (minute > 0) || (second > 0))
                                        try
                                        {
                                            // The unbraced if takes this whole try/catch as its
                                            // body, and the else below pairs with that if. The
                                            // result matches the braced form in DownloadFirmware9:
                                            // a date, the placeholder on an invalid date, or
                                            // CalibrationNone when every part is zero or negative.
                                            sensor_info_list[port_num].Calibrated = new DateTime(year, month, day,
                                            hour, minute, second);
                                        }
                                        catch
                                        {
                                            sensor_info_list[port_num].Calibrated = new DateTime(1111, 1, 1,
                                            1, 1, 1);
                                        }
                                    else
                                        sensor_info_list[port_num].CalibrationNone();

                                    error_string = "";
                                }
                            }
                        }

                        AddError(error_string);

                        for (int channel_num = 0; channel_num < num_chans; channel_num++)
                        {
                            int num_points = 0;
                            DeviceSensorChannelInfo temp_sci = new DeviceSensorChannelInfo();

                            line++;
                            WaitForLine(line, TIMEOUT);

                            error_string = "Expected line " + line + " to contain \"<num> points\" for port " + p_port_num +
                                " channel " + channel_num + "\n";
                            if (Tokens.NumTokens(line) == 2)
                            {
                                if (Tokens.GetToken(line, 1).CompareTo("points") == 0)
                                {
                                    num_points = Convert.ToInt32(Tokens.GetToken(line, 0));
                                    error_string = "";
                                }
                            }
                            AddError(error_string);

                            // As in the firmware 7 and 9 parser, every channel created here is
                            // marked CalibrationKnown, whatever its point count.
                            temp_sci.CalibrationKnown = true;

                            for (int point_num = 0; point_num < num_points; point_num++)
                            {
                                DeviceSensorCalibrationPoint temp_scp = new DeviceSensorCalibrationPoint();

                                line++;
                                WaitForLine(line, TIMEOUT);

                                error_string = "Expected line " + line + " to contain \"Measured <float>\" for port " +
                                    p_port_num + " channel " + channel_num + " point " + point_num + "\n";

                                if (Tokens.NumTokens(line) == 2)
                                {
                                    if (Tokens.GetToken(line, 0).CompareTo("Measured") == 0)
                                    {
                                        temp_scp.Measured = Convert.ToDouble(Tokens.GetToken(line, 1));
                                        error_string = "";
                                    }
                                }
                                AddError(error_string);

                                line++;
                                WaitForLine(line, TIMEOUT);

                                error_string = "Expected line " + line + " to contain \"Actual <float>\" for port " + p_port_num +
                                " channel " + channel_num + " point " + point_num + "\n";

                                if (Tokens.NumTokens(line) == 2)
                                {
                                    if (Tokens.GetToken(line, 0).CompareTo("Actual") == 0)
                                    {
                                        temp_scp.Actual = Convert.ToDouble(Tokens.GetToken(line, 1));
                                        error_string = "";
                                    }
                                }

                                AddError(error_string);

                                temp_sci.CalibrationPoints.Add(temp_scp);
                            }

                            sensor_info_list[port_num].Channels.Add(temp_sci);
                           
                        }
                        // Each channel's last calibration line has already been consumed, so one
                        // increment reaches the sample period line.
                        line++;
                        // get Sample Period
                        WaitForLine(line, TIMEOUT);

                        error_string = "Expected line " + line + " to contain \"Sampled every <num> seconds\" for port " +
                            p_port_num + "\n";

                        if (Tokens.NumTokens(line) == 4)
                        {
                            if (Tokens.GetToken(line, 0).CompareTo("Sampled") == 0 &&
                                Tokens.GetToken(line, 1).CompareTo("every") == 0 &&
                                Tokens.GetToken(line, 3).CompareTo("seconds") == 0)
                            {
                                sensor_info_list[port_num].SamplePeriod = Convert.ToInt32(Tokens.GetToken(line, 2));
                                error_string = "";
                            }
                        }

                        AddError(error_string);

                        line++;

                        // get Store Period
                        WaitForLine(line, TIMEOUT);

                        error_string = "Expected line " + line + " to contain \"Stored every <num> seconds\" for port " +
                            p_port_num + "\n";

                        if (Tokens.NumTokens(line) == 4)
                        {
                            if (Tokens.GetToken(line, 0).CompareTo("Stored") == 0 &&
                                Tokens.GetToken(line, 1).CompareTo("every") == 0 &&
                                Tokens.GetToken(line, 3).CompareTo("seconds") == 0)
                            {
                                sensor_info_list[port_num].StorePeriod = Convert.ToInt32(Tokens.GetToken(line, 2));
                                error_string = "";
                            }
                        }

                        AddError(error_string);

                        line++;

                        // get Last Time
                        WaitForLine(line, TIMEOUT);

                        error_string = "Expected line " + line + " to contain \"MM/DD/YY\" for port " + p_port_num + "\n";

                        if (Tokens.NumTokens(line) == 1)
                        {
                            // parse MM/DD/YY
                            String[] values = Tokens.GetToken(line, 0).Split('/');
                            if (values.GetLength(0) == 3)
                            {
                                // Last and start times use two-digit years offset by 2000, so
                                // "12/01/19" gives December 1, 2019. The calibration year above is
                                // not offset.
                                int year = Convert.ToInt32(values[2]) + 2000;
                                int month = Convert.ToInt32(values[0]);
                                int day = Convert.ToInt32(values[1]);

                                line++;
                                WaitForLine(line, TIMEOUT);

                                error_string = "Expected line " + line + " to contain \"HH:MM:SS\" for port " + p_port_num + "\n";

                                if (Tokens.NumTokens(line) == 1)
                                {
                                    // parse HH:MM:SS
                                    String[] times = Tokens.GetToken(line, 0).Split(':');
                                    if (times.GetLength(0) == 3)
                                    {
                                        int hour = Convert.ToInt32(times[0]);
                                        int minute = Convert.ToInt32(times[1]);
                                        int second = Convert.ToInt32(times[2]);

                                        try
                                        {
                                            sensor_info_list[port_num].LastTime = new DateTime(year, month, day,
                                               hour, minute, second);
                                        }
                                        catch
                                        {
                                            sensor_info_list[port_num].LastTime = new DateTime(1111, 1, 1,
                                               1, 1, 1);
                                        }
                                        error_string = "";
                                    }
                                }

                                AddError(error_string);
                                error_string = "";
                            }
                        }

                        AddError(error_string);
                        line++;

                        // get Start Time
                        WaitForLine(line, TIMEOUT);

                        error_string = "Expected line " + line + " to contain \"MM/DD/YY\" for port " + p_port_num + "\n";

                        if (Tokens.NumTokens(line) == 1)
                        {
                            // parse MM/DD/YY
                            String[] values = Tokens.GetToken(line, 0).Split('/');
                            if (values.GetLength(0) == 3)
                            {
                                int year = Convert.ToInt32(values[2]) + 2000;
                                int month = Convert.ToInt32(values[0]);
                                int day = Convert.ToInt32(values[1]);

                                line++;
                                WaitForLine(line, TIMEOUT);

                                error_string = "Expected line " + line + " to contain \"HH:MM:SS\" for port " + p_port_num + "\n";

                                if (Tokens.NumTokens(line) == 1)
                                {
                                    // parse HH:MM:SS
                                    String[] times = Tokens.GetToken(line, 0).Split(':');
                                    if (times.GetLength(0) == 3)
                                    {
                                        int hour = Convert.ToInt32(times[0]);
                                        int minute = Convert.ToInt32(times[1]);
                                        int second = Convert.ToInt32(times[2]);

                                        try
                                        {
                                            sensor_info_list[port_num].StartTime = new DateTime(year, month, day,
                                               hour, minute, second);
                                        }
                                        catch
                                        {
                                            sensor_info_list[port_num].StartTime = new DateTime(1111, 1, 1,
                                               1, 1, 1);
                                        }
                                        error_string = "";
                                    }
                                }

                                AddError(error_string);
                                error_string = "";
                            }
                        }

                        AddError(error_string);

                        for (int channel_num = 0; channel_num < num_chans; channel_num++)
                        {
                            // The second pass looks up the channels from the calibration pass by
                            // the number in the type token. A token without leading digits sends
                            // the bits, code, units and filter lines to the first channel.
                            int channel_index = 0;

                            line++;

                            WaitForLine(line, TIMEOUT);

                            error_string = "Expected line " + line + " to contain \"<num><type>\" for port " + p_port_num +
                                " channel " + channel_num + "\n";

                            if (Tokens.NumTokens(line) == 1)
                            {
                                String tstr = Tokens.GetToken(line, 0);
                                int i;
                                for (i = 0; i < tstr.Length; i++)
                                {
                                    if (!Char.IsDigit(tstr[i]))
                                    {
                                        break;
                                    }
                                    channel_index *= 10;
                                    channel_index += Convert.ToInt32(tstr[i]) - Convert.ToInt32('0');
                                }

                                // get the channel char
                                String tchar = tstr.Substring(i);
                                if (tchar != null && tchar.CompareTo("") != 0 && channel_index > 0)
                                {
                                    channel_index -= 1;
                                    if (tchar.CompareTo("T") == 0)
                                        sensor_info_list[port_num].Channels[channel_index].ChannelType =
                                        DeviceChannelType.DEVICE_CHANNEL_TYPE_TEMPERATURE;
                                    else if (tchar.CompareTo("H") == 0)
                                        sensor_info_list[port_num].Channels[channel_index].ChannelType =
                                        DeviceChannelType.DEVICE_CHANNEL_TYPE_HUMIDITY;
                                    else if (tchar.CompareTo("P") == 0)
                                        sensor_info_list[port_num].Channels[channel_index].ChannelType =
                                        DeviceChannelType.DEVICE_CHANNEL_TYPE_PRESSURE;
                                    else
                                        sensor_info_list[port_num].Channels[channel_index].ChannelType =
                                        DeviceChannelType.DEVICE_CHANNEL_TYPE_UNKNOWN;

                                    error_string = "";
                                }
                            }
                            AddError(error_string);

                            line++;

                            // get Bits and Signed/Unsigned
                            WaitForLine(line, TIMEOUT);

                            error_string = "Expected line " + line + " to contain \"<num> bits [un]signed\" for port " +
                                p_port_num + " channel " + channel_num + "\n";

                            if (Tokens.NumTokens(line) == 3)
                            {
                                if (Tokens.GetToken(line, 1).CompareTo("bits") == 0 &&
                                    (Tokens.GetToken(line, 2).CompareTo("signed") == 0 ||
                                    Tokens.GetToken(line, 2).CompareTo("unsigned") == 0))
                                {
                                    sensor_info_list[port_num].Channels[channel_index].Bits =
                                        Convert.ToInt32((Tokens.GetToken(line, 0)));

                                    if (Tokens.GetToken(line, 2).CompareTo("signed") == 0)
                                        sensor_info_list[port_num].Channels[channel_index].Signed = true;
                                    else
                                        sensor_info_list[port_num].Channels[channel_index].Signed = false;

                                    error_string = "";
                                }
                            }
                            AddError(error_string);

                            line++;

                            // get max code, should be 0x<code> <float>
                            WaitForLine(line, TIMEOUT);

                            error_string = "Expected line " + line + " to contain \"<hex> <float>\" for port " + p_port_num +
                                " channel " + channel_num + "\n";

                            if (Tokens.NumTokens(line) == 2)
                            {
                                sensor_info_list[port_num].Channels[channel_index].MaxCode =
                                    Convert.ToInt32(Tokens.GetToken(line, 0), 16);

                                // if ADC value is signed, convert to a negative value
                                if (sensor_info_list[port_num].Channels[channel_index].Signed &&
                                    ((sensor_info_list[port_num].Channels[channel_index].MaxCode) &
                                        (1 << (sensor_info_list[port_num].Channels[channel_index].Bits - 1))) != 0)
                                    sensor_info_list[port_num].Channels[channel_index].MaxCode = -(1 <<
                                        (sensor_info_list[port_num].Channels[channel_index].Bits)) +
                                        sensor_info_list[port_num].Channels[channel_index].MaxCode;

                                sensor_info_list[port_num].Channels[channel_index].MaxMeasurement =
                                    Convert.ToDouble(Tokens.GetToken(line, 1));

                                error_string = "";
                            }

                            AddError(error_string);

                            line++;

                            // get min code, should be 0x<code> <float>
                            WaitForLine(line, TIMEOUT);

                            error_string = "Expected line " + line + " to contain \"<hex> <float>\" for port " + p_port_num +
                                " channel " + channel_num + "\n";

                            if (Tokens.NumTokens(line) == 2)
                            {
                                sensor_info_list[port_num].Channels[channel_index].MinCode =
                                    Convert.ToInt32(Tokens.GetToken(line, 0), 16);

                                // if ADC value is signed, convert to a negative value
                                if (sensor_info_list[port_num].Channels[channel_index].Signed &&
                                    ((sensor_info_list[port_num].Channels[channel_index].MinCode) &
                                        (1 << (sensor_info_list[port_num].Channels[channel_index].Bits - 1))) != 0)
                                    sensor_info_list[port_num].Channels[channel_index].MinCode = -(1 <<
                                        (sensor_info_list[port_num].Channels[channel_index].Bits)) +
                                        sensor_info_list[port_num].Channels[channel_index].MinCode;

                                sensor_info_list[port_num].Channels[channel_index].MinMeasurement =
                                    Convert.ToDouble(Tokens.GetToken(line, 1));

                                error_string = "";
                            }

                            AddError(error_string);

                            line++;

                            // get units
                            WaitForLine(line, TIMEOUT);

                            error_string = "Expected line " + line + " to contain \"<units>\" for port " + p_port_num +
                                " channel " + channel_num + "\n";

                            if (Tokens.NumTokens(line) == 1)
                            {
                                sensor_info_list[port_num].Channels[channel_index].Units = Tokens.GetToken(line, 0);
                                error_string = "";
                            }
                            AddError(error_string);

                            line++;

                            // get sensor filter string
                            WaitForLine(line, TIMEOUT);

                            error_string = "Expected line " + line + " to contain \"IIR filter <num>% last output\" for port " +
                                p_port_num + " channel " + channel_num + "\n";

                            if (Tokens.NumTokens(line) == 5)
                            {
                                if (Tokens.GetToken(line, 0).CompareTo("IIR") == 0 &&
                                    Tokens.GetToken(line, 1).CompareTo("filter") == 0 &&
                                    Tokens.GetToken(line, 3).CompareTo("last") == 0 &&
                                    Tokens.GetToken(line, 4).CompareTo("output") == 0)
                                {
                                    sensor_info_list[port_num].Channels[channel_index].Filter = "IIR filter " +
                                        Tokens.GetToken(line, 2) + " last output";

                                    error_string = "";
                                }
                            }

                            AddError(error_string);
                            // The look-ahead uses Tokens.NumLines and GetToken directly, without
                            // WaitForLine, so it sees only lines already received. If the next
                            // line is missing, or its first token is exactly "2H", no name line is
                            // read and the counter stays put, so the next channel's type line is
                            // read next. Otherwise a name is read when isNewFirmware is true.
                            if (line + 1 >= Tokens.NumLines() || Tokens.GetToken(line + 1, 0).Equals("2H"))
                            {

                            }
                            else if (isNewFirmware(device_info))
                            {
                                line++;
                                // get Sensor Names
                                WaitForLine(line, TIMEOUT);

                                error_string = "Expected line " + line + " to contain \"<name> name\" for port " + p_port_num +
                                    " channel " + channel_num + "\n";

                                // Same name handling as in the other parsers. The name is stored
                                // on the port, a "Default ... name" line leaves it empty, and any
                                // other tokens are joined with single spaces.
                                int len = Tokens.NumTokens(line) - 1;
                                if (len >= 0)
                                {
                                    sensor_info_list[port_num].SensorName = "";
                                    if (Tokens.GetToken(line, 0).Equals("Default") && Tokens.GetToken(line, len).Equals("name"))
                                    {
                                        error_string = "";
                                    }
                                    else
                                    {
                                        for (int k = 0; k <= len; k++)
                                        {
                                            if (k > 0)
                                            {
                                                sensor_info_list[port_num].SensorName += " ";
                                            }
                                            sensor_info_list[port_num].SensorName += Tokens.GetToken(line, k);
                                        }

                                        error_string = "";
                                    }
                                }
                                AddError(error_string);
                            }
                        }
                        // Ends the port block. The next port's number line is expected right after
                        // the last line this port consumed.
                        line++;
                    }
                }
                CheckErrors();
                cache.Add(typeof(DeviceSensorInfoList), sensor_info_list);
            }
            catch (Exception e)
            {
                if (e.GetType() != typeof(DeviceComParseException))
                {
                    Debug.log("Unexpected exception caught: " + e.Message + Environment.NewLine + e.StackTrace);
                    throw;
                }
            }
            finally
            {
                try
                {
                    End();
                }
                catch (Exception e)
                {
                    Debug.log("Unexpected exception caught: " + e.Message + Environment.NewLine + e.StackTrace);
                }

                try
                {
                    if (Stream.GetType() == typeof(TViewIPPortStream))
                        ((TViewIPPortStream)Stream).CloseSocket();
                }
                catch (Exception e)
                {
                    Debug.log("Unexpected exception caught: " + e.Message + Environment.NewLine + e.StackTrace);
                }
            }

            return sensor_info_list;

        }

        /// <summary>
        /// Sends a sensor name to one port and returns the device info fetched first. A frame of
        /// 'N', the port char and the name is sent. If the first reply token is "N1", a second
        /// frame with the port char repeated is sent and its reply line is awaited. Every exception
        /// is logged and rethrown, and End and the socket close run in finally either way.
        /// </summary>
        public DeviceInfo Update(TViewStream stream, Cache<Type, DeviceDownloadInfo> cache, char sensorPort, String sensorName)
        {
            DeviceInfo dev_info = null;

            DeviceComVersion2DeviceInfo di = new DeviceComVersion2DeviceInfo(Device, -1);
            // The device info is fetched through the shared cache before Stream is assigned, and
            // it is the value this method returns.
            dev_info = (DeviceInfo)di.Download(stream, cache);

            Stream = stream;
            // An empty name is replaced by the default text, already in the same %20 form that
            // spaces are turned into below. Null is not handled here, and Replace on it would
            // throw.
            if (sensorName == "")
            {
                sensorName = "Default%20name";
            }
            try
            {
                // Unlike the parsers, this method opens its own socket. Only an exact
                // TViewIPPortStream is opened.
                if (Stream.GetType() == typeof(TViewIPPortStream))
                    ((TViewIPPortStream)Stream).OpenSocket();

                int TIMEOUT = 3000;

                // Spaces become "%20" before encoding, so "Lab 2" is sent as the seven bytes of
                // "Lab%202". Encoding.ASCII turns characters outside ASCII into '?'.
                Byte[] sensorNameBytes = System.Text.Encoding.ASCII.GetBytes(sensorName.Replace(" ", "%20"));
                // The limit is applied after the %20 expansion. A name with spaces therefore keeps
                // fewer of its characters, and a cut can fall inside a "%20".
                int num_bytes = sensorNameBytes.Length < 26 ? sensorNameBytes.Length : 26;
                // The frame is the name plus four bytes: 'N', the port char, a newline and a zero
                // byte. For "Lab%202" that is 7 + 4 = 11 bytes.
                Byte[] write_byte_list = new Byte[num_bytes + 4];
  
                write_byte_list[0] = Convert.ToByte('N');
                // Convert.ToByte on a char throws OverflowException for a code above 255, so
                // sensorPort must be a single-byte character.
                write_byte_list[1] = Convert.ToByte(sensorPort);
                Array.Copy(sensorNameBytes, 0, write_byte_list, 2, num_bytes);
                write_byte_list[num_bytes + 2] = Convert.ToByte('\n');
                write_byte_list[num_bytes + 3] = 0;

                Start(write_byte_list, write_byte_list.Length);

                WaitForLine(0, TIMEOUT);

                // Only the first token of the first reply line is checked. Any reply other than
                // exactly "N1" ends the exchange after this frame.
                string ackString = Tokens.GetToken(0, 0);

                if (ackString.Equals("N1"))
                {

                    // The socket is opened again before the second frame, and the finally closes
                    // it once at the end.
                    if (Stream.GetType() == typeof(TViewIPPortStream))
                        ((TViewIPPortStream)Stream).OpenSocket();
                    // The second frame has one more byte than the first because the port char
                    // appears twice: 'N', port, port, name, newline, zero. For "Lab%202" that is
                    // 12 bytes.
                    write_byte_list = new Byte[num_bytes + 5];

                    write_byte_list[0] = Convert.ToByte('N');
                    write_byte_list[1] = Convert.ToByte(sensorPort);
                    write_byte_list[2] = Convert.ToByte(sensorPort);
                    Array.Copy(sensorNameBytes, 0, write_byte_list, 3, num_bytes);
                    write_byte_list[num_bytes + 3] = Convert.ToByte('\n');
                    write_byte_list[num_bytes + 4] = 0;

                    Start(write_byte_list, write_byte_list.Length);
                    WaitForLine(0, TIMEOUT);

                    ackString = Tokens.GetToken(0, 0);
                }


                // The returned value is the device info fetched at the start. Nothing from the
                // name exchange is added to it.
                return dev_info;
            }
            catch (Exception e)
            {
                // Unlike the parsers, no exception type is swallowed here. Every failure is logged
                // and rethrown to the caller after the finally block runs.
                Debug.log("Unexpected exception caught: " + e.Message + Environment.NewLine + e.StackTrace);
                throw;
            }
            finally
            {
                try
                {
                    // End and the socket close each have their own try, so a failure in one is
                    // logged and does not stop the other or hide the original exception.
                    End();
                }
                catch (Exception e)
                {
                    Debug.log("Unexpected exception caught: " + e.Message + Environment.NewLine + e.StackTrace);
                }

                try
                {
                    if (Stream.GetType() == typeof(TViewIPPortStream))
                        ((TViewIPPortStream)Stream).CloseSocket();
                }
                catch (Exception e)
                {
                    Debug.log("Unexpected exception caught: " + e.Message + Environment.NewLine + e.StackTrace);
                }
            }

        }
    }
}
