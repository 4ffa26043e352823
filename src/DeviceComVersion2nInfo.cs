using System;
using System.Text;

namespace TView
{
    /// <summary>
    /// Base of the operations whose reply is text: Start sends a command and WaitForLine collects
    /// the reply lines into Tokens as they arrive, until the device ends the reply.
    /// </summary>
    public abstract class DeviceComVersion2nInfo : DeviceComVersion2Data
    {
        private readonly StringBuilder _errors = new StringBuilder();
        private readonly StringBuilder _partial = new StringBuilder();
        private readonly byte[] _buffer = new byte[4096];
        private bool _ended;

        public DeviceComVersion2 Device { get; }
        public TViewStream Stream { get; set; }
        public DeviceComVersion2nTokens Tokens { get; private set; } = new DeviceComVersion2nTokens();

        protected DeviceComVersion2nInfo(DeviceComVersion2 device)
        {
            Device = device;
        }

        /// <summary>
        /// Sends the first count bytes and starts a new reply.
        /// </summary>
        public void Start(byte[] bytes, int count)
        {
            Tokens = new DeviceComVersion2nTokens();
            _partial.Clear();
            _ended = false;
            Stream.Write(bytes, count);
        }

        /// <summary>
        /// Waits until the given line (0-based) and the one after it have arrived, or the device
        /// has ended its reply, or timeout_ms passes with nothing new. Reading one line ahead lets
        /// the parsers see in NumLines whether a further line follows.
        /// </summary>
        public void WaitForLine(int line, int timeout_ms)
        {
            while (!_ended && Tokens.NumLines() <= line + 1)
            {
                int read = Stream.Read(_buffer, timeout_ms);
                if (read < 0) return;
                if (read == 0)
                {
                    _ended = true;
                    if (_partial.Length > 0) Tokens.AddLine(_partial.ToString());
                    _partial.Clear();
                    return;
                }
                foreach (char c in Encoding.ASCII.GetString(_buffer, 0, read))
                {
                    if (c == '\n')
                    {
                        Tokens.AddLine(_partial.ToString());
                        _partial.Clear();
                    }
                    else if (c != '\r' && c != '\0')
                    {
                        _partial.Append(c);
                    }
                }
            }
        }

        public void AddError(string error)
        {
            if (!string.IsNullOrEmpty(error)) _errors.Append(error);
        }

        /// <summary>
        /// Throws the errors collected since the last check, if any.
        /// </summary>
        public void CheckErrors()
        {
            if (_errors.Length == 0) return;
            string errors = _errors.ToString();
            _errors.Clear();
            Debug.log("Device reply did not parse:" + Environment.NewLine + errors);
            throw new DeviceComParseException(errors);
        }

        /// <summary>
        /// Ends the reply: whatever else the device sends for it is not read.
        /// </summary>
        public void End()
        {
            _ended = true;
        }

        /// <summary>
        /// Whether the firmware names its sensors: major version above 5, 5.x.12 and later, or
        /// development firmware ("-T" in the third part).
        /// </summary>
        public bool isNewFirmware(DeviceInfo device_info)
        {
            string[] parts = device_info.FirmwareVersion.Split('.');
            if (parts.Length > 2 && parts[2].IndexOf("-T") > -1) return true;
            int major, build;
            if (!int.TryParse(parts[0], out major)) return false;
            if (major > 5) return true;
            return major == 5 && parts.Length > 2 && int.TryParse(parts[2], out build) && build >= 12;
        }

        /// <summary>
        /// Opens the command's own socket and sends the command.
        /// </summary>
        protected void SendCommand(string command)
        {
            if (Stream is TViewIPPortStream) ((TViewIPPortStream)Stream).OpenSocket();
            byte[] bytes = Encoding.ASCII.GetBytes(command);
            Start(bytes, bytes.Length);
        }

        /// <summary>
        /// Ends the reply and closes the command's socket.
        /// </summary>
        protected void Finish()
        {
            End();
            if (Stream is TViewIPPortStream) ((TViewIPPortStream)Stream).CloseSocket();
        }

        /// <summary>
        /// The tokens of a reply line that must start with the given word and have count tokens;
        /// a line that does not fits adds an error and gives null.
        /// </summary>
        protected string[] ExpectLine(int line, string word, int count, int timeout_ms)
        {
            WaitForLine(line, timeout_ms);
            string[] tokens = Tokens.GetTokens(line);
            if (tokens.Length == count && tokens[0] == word) return tokens;
            AddError("Expected line " + line + " to hold \"" + word + "\" and " + (count - 1) + " values, got \"" + string.Join(" ", tokens) + "\"\n");
            return null;
        }

        /// <summary>
        /// Parses the two date tokens MM/DD/YY HH:MM:SS that start at tokens[index].
        /// </summary>
        protected static DateTime ParseDate(string[] tokens, int index)
        {
            return DateTime.ParseExact(tokens[index] + " " + tokens[index + 1], "MM/dd/yy HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture);
        }

        protected static string FormatDate(DateTime time)
        {
            return time.ToString("MM/dd/yy HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture);
        }
    }
}
