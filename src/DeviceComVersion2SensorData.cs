/*
 * Reads a run of stored samples from one port as a series of block requests, one command per
 * block, and joins them into a single DeviceSensorData. Download first makes sure device and
 * sensor info are present. It then calls DownloadBlock repeatedly, starting each request one
 * second after the last sample received. After every block it raises BlockComplete and reports
 * progress. DownloadBlock decodes each reply line by its first word and token count, turning hex
 * codes into measurements through the sensor's channel info.
 */
using System;
using System.Globalization;

namespace TView
{
    /// <summary>
    /// Downloads stored samples of one port (0-based) in blocks, polling Abort between blocks.
    /// Each block is "R&lt;port char&gt; MM/DD/YY HH:MM:SS count", answered "k samples", then k sample
    /// lines "MM/DD/YY HH:MM:SS &lt;hex code per channel&gt;", with "Alarm MM/DD/YY HH:MM:SS channel
    /// HIGH|LOW start|end" and "Test MM/DD/YY HH:MM:SS start|end" records between them.
    /// </summary>
    public class DeviceComVersion2SensorData : DeviceComVersion2nInfo
    {
        /// <summary>
        /// Milliseconds that each wait for a reply line may pass with nothing new arriving.
        /// </summary>
        private const int TIMEOUT = 3000;
        /// <summary>
        /// The most samples asked for by one block command.
        /// </summary>
        private const int BLOCK_SIZE = 100;

        public delegate void BlockCompleteDelegate(DeviceComVersion2SensorData sender, DeviceSensorData block_data, Exception e);
        public event BlockCompleteDelegate BlockComplete;

        private readonly DeviceDownloadCallbackDelegate _callback;
        private readonly int _port;
        private readonly DateTime _start;
        private readonly int _num_samples;

        /// <summary>
        /// DeviceInfo and SensorInfo may be set before Download to skip fetching them again.
        /// </summary>
        public DeviceInfo DeviceInfo { get; set; }
        public DeviceSensorInfoList SensorInfo { get; set; }

        public DeviceComVersion2SensorData(DeviceComVersion2 device, DeviceDownloadCallbackDelegate callback, int port, DateTime start, int num_samples)
            : base(device)
        {
            _callback = callback;
            _port = port;
            _start = start;
            _num_samples = num_samples;
        }

        public override DeviceDownloadInfo Download(TViewStream stream, Cache<Type, DeviceDownloadInfo> cache)
        {
            // Missing info is fetched first through the same stream and cache. The sensor info
            // supplies each channel's width, sign and conversion, which DownloadBlock needs.
            if (DeviceInfo == null) DeviceInfo = (DeviceInfo)new DeviceComVersion2DeviceInfo(Device).Download(stream, cache);
            if (SensorInfo == null) SensorInfo = (DeviceSensorInfoList)new DeviceComVersion2nSensorInfo(Device).Download(stream, cache);
            Stream = stream;

            DeviceSensorInfo sensor = SensorInfo[_port];
            DeviceSensorData data = new DeviceSensorData(_port, _start, _num_samples);
            DateTime start = _start;
            // The loop ends when enough samples have arrived, when Abort is set, or when a block
            // comes back empty. For example, 250 samples are asked for as blocks of 100, 100 and
            // 50.
            while (data.Times.Count < _num_samples && !Abort)
            {
                DeviceSensorData block = DownloadBlock(sensor, start, Math.Min(BLOCK_SIZE, _num_samples - data.Times.Count));
                data.Append(block);
                // BlockComplete gets only the new block, while the progress callback gets the
                // running total.
                BlockComplete?.Invoke(this, block, null);
                _callback?.Invoke(data.Times.Count, _num_samples);
                // An empty block means nothing more is stored at or after start. Without this
                // break, the same request would repeat forever.
                if (block.Times.Count == 0) break;
                // The next request starts one second after the last sample, so that sample is not
                // received again.
                start = block.Times[block.Times.Count - 1].AddSeconds(1);
            }
            return data;
        }

        private DeviceSensorData DownloadBlock(DeviceSensorInfo sensor, DateTime start, int count)
        {
            DeviceSensorData block = new DeviceSensorData(_port, start, count);
            try
            {
                // The port is sent 1-based as a character, so port 0 becomes "R1".
                SendCommand("R" + (char)('1' + _port) + " " + FormatDate(start) + " " + count + "\n");
                WaitForLine(0, TIMEOUT);
                string[] first = Tokens.GetTokens(0);
                int samples = 0;
                // On a malformed header, samples stays 0. The loop below is then skipped, and
                // CheckErrors throws.
                if (first.Length != 2 || first[1] != "samples" || !int.TryParse(first[0], out samples))
                    AddError("Expected line 0 to hold \"<num> samples\"\n");
                // Only sample lines raise the count. Alarm and Test lines between them are read
                // without advancing it.
                for (int line = 1; block.Times.Count < samples; line++)
                {
                    WaitForLine(line, TIMEOUT);
                    // WaitForLine returns without the line once the device ends the reply or the
                    // timeout passes, which means the reply came up short.
                    if (line >= Tokens.NumLines())
                    {
                        AddError("The reply ended after " + block.Times.Count + " of " + samples + " samples\n");
                        break;
                    }
                    string[] tokens = Tokens.GetTokens(line);
                    if (tokens.Length == 6 && tokens[0] == "Alarm")
                    {
                        // The reply numbers channels from 1 and they are stored from 0. tokens[4]
                        // is parsed as an AlarmLimit name, and any word but "start" marks the end
                        // of the alarm.
                        block.Alarms.Add((ParseDate(tokens, 1), Convert.ToInt32(tokens[3]) - 1,
                            (AlarmLimit)Enum.Parse(typeof(AlarmLimit), tokens[4]), tokens[5] == "start"));
                    }
                    else if (tokens.Length == 4 && tokens[0] == "Test")
                    {
                        block.Tests.Add((ParseDate(tokens, 1), tokens[3] == "start"));
                    }
                    else if (tokens.Length == 2 + sensor.Channels.Count)
                    {
                        double[] values = new double[sensor.Channels.Count];
                        for (int channel = 0; channel < values.Length; channel++)
                        {
                            DeviceSensorChannelInfo info = sensor.Channels[channel];
                            // Codes are hex. For a signed 12-bit channel, "FFF" is 4095 with bit
                            // 2048 set, so it becomes 4095 - 4096 = -1.
                            int code = Convert.ToInt32(tokens[2 + channel], 16);
                            // a signed code carries its sign in the top bit of the channel's width
                            if (info.Signed && (code & (1 << (info.Bits - 1))) != 0) code -= 1 << info.Bits;
                            values[channel] = info.Measurement(code);
                        }
                        // Times and Values are added together, so the same index in each belongs
                        // to the same sample.
                        block.Times.Add(ParseDate(tokens, 0));
                        block.Values.Add(values);
                    }
                    else
                    {
                        AddError("Unexpected line " + line + ": \"" + string.Join(" ", tokens) + "\"\n");
                    }
                }
                // All errors collected for the block are thrown together. Finish still runs and
                // closes the connection.
                CheckErrors();
            }
            finally
            {
                Finish();
            }
            return block;
        }
    }
}
