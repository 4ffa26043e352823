// This program stands in for the data-logging device (a TCP host this machine lacks), so that the
// project's code can run and be tested against it. It is not the device's firmware: it answers
// the command frames I ? N A C G B R from state it keeps and from readings it computes from the
// clock. The '?' layouts are the ones src/DeviceComVersion2nSensorInfo.cs parses.
//
// The protocol, for both sides: one TCP connection per command frame; the reply is ASCII lines
// ending "\r\n", and the device closes the connection after it. Dates are "MM/DD/YY HH:MM:SS".
//   I                  -> Type TV2N / Serial <s> / Firmware <a.b.c> / Ports <n>
//   ?                  -> the sensor listing of the firmware's layout
//   N<p><name>\n\0     -> N1 (asks for the confirming frame N<p><p><name>\n\0, answered OK); the
//                         name has spaces as %20, "Default%20name" clears it; a bad port gives ERR
//   A                  -> Ports <n>, then per port "Port <p> <channels>" and per channel
//                         "<num><T|H|P> <low|none> <high|none>"
//   C                  -> Clock <date> (or "Clock unknown") / Battery OK|LOW / Ports <n>, then per
//                         port "Port <p> <channels>" and per channel
//                         "<num><T|H|P> <value|none> HIGH|LOW|NEITHER"
//   G                  -> free debug text lines
//   B                  -> OK (reboot to bootloader)
//   R<p> <date> <count>\n -> "<k> samples", then k lines "<date> <hex code per channel>" from the
//                         first stored sample at or after the date, with "Alarm <date> <channel>
//                         HIGH|LOW start|end" and "Test <date> start|end" lines between them

using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace DeviceStandIn
{
    /// <summary>
    /// Settings of the stand-in. Each field matches a command-line option of the same name.
    /// </summary>
    public class StandInOptions
    {
        public string Serial = "SN1001";
        public string Firmware = "10.2.4";
        public int Ports = 4;
        public string Battery = "OK";
        // Seconds for one full swing of the readings, and the store period in seconds.
        public int Period = 1200;
        public int Store = 60;
    }

    /// <summary>
    /// The stand-in device: listens on 127.0.0.1, serves one command per connection, each on its
    /// own thread. Port 1 has a temperature + humidity sensor, port 2 a temperature + pressure
    /// sensor, and the other ports are empty.
    /// </summary>
    public class StandInDevice
    {
        private static readonly CultureInfo Inv = CultureInfo.InvariantCulture;
        // Sample n of every port is stored at Epoch + n * Store seconds, so the stored values and
        // events depend on the time only.
        private static readonly DateTime Epoch = new DateTime(2000, 1, 1);
        private const int History = 500;

        private sealed class Channel
        {
            public string Type;
            public int Bits;
            public bool Signed;
            public int MinCode;
            public int MaxCode;
            public double MinValue;
            public double MaxValue;
            public string Units;
            public double? Low;
            public double? High;
            public double Mean;
            public double Swing;
            public double Phase;
            // Measured, actual pairs, sent by the firmware 9 and legacy layouts.
            public double[] Calibration;
        }

        private sealed class Sensor
        {
            public string Serial;
            public string Model;
            public DateTime? Calibrated;
            public Channel[] Channels;
        }

        private readonly StandInOptions _options;
        private readonly Sensor[] _sensors;
        private readonly string[] _names;
        private readonly string[] _pendingNames;
        private readonly DateTime[] _pendingTimes;
        private readonly long _firstSample;
        private readonly DateTime _created = DateTime.Now;
        private readonly object _lock = new object();
        private readonly HashSet<TcpClient> _clients = new HashSet<TcpClient>();
        private TcpListener _listener;
        private Thread _acceptThread;
        private int _connections;
        private string _lastCommand = "none";

        /// <summary>Receives one line per command served; null for silence.</summary>
        public Action<string> Log { get; set; }

        /// <summary>The port listened on, after Start.</summary>
        public int Port { get; private set; }

        public StandInDevice(StandInOptions options)
        {
            string[] fw = (options.Firmware ?? "").Split('.');
            if (options.Serial == null || options.Serial.Length == 0 || options.Serial.Any(char.IsWhiteSpace))
                throw new ArgumentException("serial must be one word");
            if (fw.Length != 3 || !int.TryParse(fw[0], out _))
                throw new ArgumentException("firmware must look like 10.2.4");
            if (options.Ports < 1 || options.Ports > 9)
                throw new ArgumentException("ports must be 1..9");
            if (options.Battery != "OK" && options.Battery != "LOW")
                throw new ArgumentException("battery must be OK or LOW");
            if (options.Period < 1 || options.Store < 1)
                throw new ArgumentException("period and store must be at least 1 second");

            _options = options;
            _sensors = new Sensor[options.Ports];
            _names = new string[options.Ports];
            _pendingNames = new string[options.Ports];
            _pendingTimes = new DateTime[options.Ports];
            _sensors[0] = new Sensor
            {
                Serial = options.Serial + "-1",
                Model = "TH-16",
                Calibrated = new DateTime(2024, 3, 14, 9, 30, 0),
                Channels = new[]
                {
                    Temperature(22, 8, 0, new[] { 0.12, 0.0, 40.07, 40.0 }),
                    new Channel
                    {
                        Type = "H", Bits = 12, Signed = false, MinCode = 0, MaxCode = 4095,
                        MinValue = 0, MaxValue = 100, Units = "%RH", Low = null, High = 70,
                        Mean = 50, Swing = 30, Phase = 2.1, Calibration = new[] { 11.8, 11.3, 75.9, 75.3 }
                    }
                }
            };
            if (options.Ports >= 2)
            {
                _sensors[1] = new Sensor
                {
                    Serial = options.Serial + "-2",
                    Model = "TP-16",
                    Calibrated = null,
                    Channels = new[]
                    {
                        Temperature(20, 7, 1.0, new double[0]),
                        new Channel
                        {
                            // differential pressure in inches of water column, as the current
                            // readings window shows it
                            Type = "P", Bits = 16, Signed = true, MinCode = -32000, MaxCode = 32000,
                            MinValue = -2.0, MaxValue = 2.0, Units = "\"W", Low = 0.0, High = 0.07,
                            Mean = 0.03, Swing = 0.05, Phase = 4.2, Calibration = new double[0]
                        }
                    }
                };
            }
            _firstSample = LastSample() - History;
        }

        // 16-bit signed, 0.01 C per code: -40.0 C is code -4000 (F060).
        private static Channel Temperature(double mean, double swing, double phase, double[] calibration)
        {
            return new Channel
            {
                Type = "T", Bits = 16, Signed = true, MinCode = -4000, MaxCode = 12500,
                MinValue = -40, MaxValue = 125, Units = "C", Low = 15, High = 28,
                Mean = mean, Swing = swing, Phase = phase, Calibration = calibration
            };
        }

        /// <summary>
        /// Starts listening on 127.0.0.1 (port 0 = any free port) on a background thread and
        /// returns the port at once.
        /// </summary>
        public int Start(int port)
        {
            lock (_lock)
            {
                if (_listener != null)
                    throw new InvalidOperationException("already started");
                _listener = new TcpListener(IPAddress.Loopback, port);
                _listener.Start();
                Port = ((IPEndPoint)_listener.LocalEndpoint).Port;
                TcpListener listener = _listener;
                _acceptThread = new Thread(() => AcceptLoop(listener)) { IsBackground = true, Name = "StandInAccept" };
                _acceptThread.Start();
                return Port;
            }
        }

        /// <summary>Stops listening and closes the open connections.</summary>
        public void Stop()
        {
            TcpListener listener;
            lock (_lock)
            {
                listener = _listener;
                _listener = null;
            }
            if (listener == null)
                return;
            listener.Stop();
            _acceptThread.Join(2000);
            lock (_lock)
            {
                foreach (TcpClient client in _clients)
                    client.Close();
                _clients.Clear();
            }
        }

        /// <summary>The name set on a port (1-based), or "" while it has the default name.</summary>
        public string GetSensorName(int port)
        {
            lock (_lock)
            {
                return _names[port - 1] ?? "";
            }
        }

        private void AcceptLoop(TcpListener listener)
        {
            while (true)
            {
                TcpClient client;
                try
                {
                    client = listener.AcceptTcpClient();
                }
                catch (Exception e) when (e is SocketException || e is ObjectDisposedException || e is InvalidOperationException)
                {
                    return;
                }
                lock (_lock)
                {
                    _clients.Add(client);
                    _connections++;
                }
                new Thread(() => Serve(client)) { IsBackground = true, Name = "StandInConnection" }.Start();
            }
        }

        private void Serve(TcpClient client)
        {
            try
            {
                client.ReceiveTimeout = 5000;
                client.SendTimeout = 5000;
                NetworkStream stream = client.GetStream();
                int b = stream.ReadByte();
                if (b < 0)
                    return;
                StringBuilder frame = new StringBuilder().Append((char)b);
                // N and R frames run to '\n'. The 0 that follows an N frame is read, if it comes,
                // with the rest below.
                if (b == 'N' || b == 'R')
                {
                    while ((b = stream.ReadByte()) >= 0 && b != '\n' && frame.Length < 256)
                        frame.Append((char)b);
                }
                string text = frame.ToString().TrimEnd('\r');
                lock (_lock)
                {
                    _lastCommand = text;
                }
                byte[] reply = Encoding.ASCII.GetBytes(Handle(text));
                stream.Write(reply, 0, reply.Length);
                client.Client.Shutdown(SocketShutdown.Send);
                // Reads what is left until the client closes, so the close does not reset the
                // connection before the client has read the reply.
                client.ReceiveTimeout = 1000;
                byte[] rest = new byte[256];
                while (stream.Read(rest, 0, rest.Length) > 0)
                {
                }
            }
            catch (Exception e) when (e is IOException || e is SocketException || e is ObjectDisposedException)
            {
            }
            finally
            {
                lock (_lock)
                {
                    _clients.Remove(client);
                }
                client.Close();
            }
        }

        private string Handle(string frame)
        {
            Say(frame.Replace("\0", "\\0"));
            switch (frame[0])
            {
                case 'I':
                    return Lines("Type TV2N", "Serial " + _options.Serial, "Firmware " + _options.Firmware,
                        "Ports " + _options.Ports);
                case '?':
                    return SensorListing();
                case 'N':
                    return Lines(Rename(frame));
                case 'A':
                    return PortLines(false);
                case 'C':
                    return PortLines(true);
                case 'G':
                    return Debug();
                case 'B':
                    Say("  reboot to bootloader asked for: the stand-in answers OK and goes on");
                    return Lines("OK");
                case 'R':
                    return StoredSamples(frame);
                default:
                    return Lines("ERR");
            }
        }

        private void Say(string text)
        {
            Log?.Invoke(DateTime.Now.ToString("HH:mm:ss", Inv) + " " + text);
        }

        // Sensor naming: major > 5, or major 5 with third part >= 12, or a third part with "-T".
        private bool NamesSensors()
        {
            string[] fw = _options.Firmware.Split('.');
            int major = int.Parse(fw[0], Inv);
            return major > 5 || fw[2].Contains("-T") ||
                (major == 5 && int.TryParse(fw[2], out int third) && third >= 12);
        }

        private string SensorListing()
        {
            string major = _options.Firmware.Split('.')[0];
            bool v10 = major == "10";
            bool names = NamesSensors();
            DateTime first = SampleTime(_firstSample);
            DateTime last = SampleTime(LastSample());
            StringBuilder sb = new StringBuilder();
            for (int p = 1; p <= _options.Ports; p++)
            {
                Sensor s = _sensors[p - 1];
                Line(sb, p.ToString(Inv));
                if (s == null)
                {
                    Line(sb, "No data");
                    continue;
                }
                string nameLine = GetSensorName(p);
                if (nameLine.Length == 0)
                    nameLine = "Default name";
                if (!v10)
                    Line(sb, "Model " + s.Model);
                Line(sb, "Serial " + s.Serial);
                Line(sb, s.Channels.Length + " channels");
                if (!v10)
                {
                    // All zeros means not calibrated; such a sensor has no points.
                    Line(sb, "Calibrated " + (s.Calibrated.HasValue ? Stamp(s.Calibrated.Value) : "00/00/00 00:00:00"));
                    foreach (Channel c in s.Channels)
                    {
                        Line(sb, c.Calibration.Length / 2 + " points");
                        for (int i = 0; i < c.Calibration.Length; i += 2)
                        {
                            Line(sb, "Measured " + Num(c.Calibration[i]));
                            Line(sb, "Actual " + Num(c.Calibration[i + 1]));
                        }
                    }
                }
                Line(sb, "Sampled every " + Math.Min(10, _options.Store) + " seconds");
                Line(sb, "Stored every " + _options.Store + " seconds");
                Line(sb, last.ToString("MM/dd/yy", Inv));
                Line(sb, last.ToString("HH:mm:ss", Inv));
                Line(sb, first.ToString("MM/dd/yy", Inv));
                Line(sb, first.ToString("HH:mm:ss", Inv));
                for (int i = 0; i < s.Channels.Length; i++)
                {
                    Channel c = s.Channels[i];
                    Line(sb, (i + 1) + c.Type);
                    if (v10)
                        Line(sb, "Model " + s.Model);
                    Line(sb, c.Bits + " bits " + (c.Signed ? "signed" : "unsigned"));
                    Line(sb, Hex(c, c.MaxCode) + " " + Num(c.MaxValue));
                    Line(sb, Hex(c, c.MinCode) + " " + Num(c.MinValue));
                    Line(sb, c.Units);
                    if (!v10)
                    {
                        // Firmware 9 and legacy: the name follows every channel's filter line. The
                        // legacy parser reads it because the next line is then not "2H".
                        Line(sb, "IIR filter 50% last output");
                        if (names)
                            Line(sb, nameLine);
                    }
                }
                if (v10 && names)
                    Line(sb, nameLine);
            }
            return sb.ToString();
        }

        // First frame "N<p><name>" is answered N1; the confirming frame "N<p><p><name>" with the
        // same name (within 30 s) stores it and is answered OK.
        private string Rename(string frame)
        {
            int port = frame.Length >= 2 ? frame[1] - '0' : 0;
            if (port < 1 || port > _options.Ports || _sensors[port - 1] == null)
                return "ERR";
            string rest = frame.Substring(2);
            lock (_lock)
            {
                string pending = _pendingNames[port - 1];
                if (pending != null && rest == frame[1] + pending && (DateTime.Now - _pendingTimes[port - 1]).TotalSeconds < 30)
                {
                    string name = pending.Substring(0, Math.Min(26, pending.Length)).Replace("%20", " ").Trim();
                    name = string.Join(" ", name.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries));
                    _names[port - 1] = name.Length == 0 || name == "Default name" ? null : name;
                    _pendingNames[port - 1] = null;
                    Say("  port " + port + " name is now " + (_names[port - 1] == null ? "the default" : "'" + name + "'"));
                    return "OK";
                }
                _pendingNames[port - 1] = rest;
                _pendingTimes[port - 1] = DateTime.Now;
                return "N1";
            }
        }

        // A: alarm limits per channel. C: clock, battery and the current reading per channel.
        private string PortLines(bool readings)
        {
            StringBuilder sb = new StringBuilder();
            DateTime now = DateTime.Now;
            if (readings)
            {
                Line(sb, "Clock " + Stamp(now));
                Line(sb, "Battery " + _options.Battery);
            }
            Line(sb, "Ports " + _options.Ports);
            for (int p = 1; p <= _options.Ports; p++)
            {
                Channel[] channels = _sensors[p - 1]?.Channels ?? new Channel[0];
                Line(sb, "Port " + p + " " + channels.Length);
                for (int i = 0; i < channels.Length; i++)
                {
                    Channel c = channels[i];
                    if (readings)
                    {
                        double value = Reading(c, now);
                        Line(sb, (i + 1) + c.Type + " " + Num(value) + " " + State(c, value));
                    }
                    else
                        Line(sb, (i + 1) + c.Type + " " + Limit(c.Low) + " " + Limit(c.High));
                }
            }
            return sb.ToString();
        }

        private string Debug()
        {
            lock (_lock)
            {
                TimeSpan up = DateTime.Now - _created;
                return Lines("Device stand-in (not the device firmware)",
                    "Uptime " + (long)up.TotalSeconds + " seconds",
                    "Connections served " + _connections,
                    "Last command " + _lastCommand.Replace("\0", "\\0"),
                    "Stored samples per port " + (LastSample() - _firstSample + 1),
                    "Named ports " + _names.Count(n => n != null));
            }
        }

        // R<p> <MM/DD/YY> <HH:MM:SS> <count>: up to count samples from the first at or after the
        // start. Events in (previous sample, sample] go just before that sample's line.
        private string StoredSamples(string frame)
        {
            int port = frame.Length >= 2 ? frame[1] - '0' : 0;
            string[] t = frame.Length > 2 ? frame.Substring(2).Split((char[])null, StringSplitOptions.RemoveEmptyEntries) : new string[0];
            if (port < 1 || port > _options.Ports || t.Length != 3 || !TryParseStamp(t[0], t[1], out DateTime start) ||
                !int.TryParse(t[2], NumberStyles.None, Inv, out int count))
                return Lines("ERR");
            Sensor s = _sensors[port - 1];
            if (s == null)
                return Lines("0 samples");
            long from = Math.Max(_firstSample, (long)Math.Ceiling((start - Epoch).TotalSeconds / _options.Store));
            long to = Math.Min(LastSample(), from + count - 1);
            StringBuilder sb = new StringBuilder();
            Line(sb, Math.Max(0, to - from + 1) + " samples");
            for (long n = from; n <= to; n++)
            {
                if (n > _firstSample)
                {
                    foreach (string e in Events(s, n - 1))
                        Line(sb, e);
                }
                DateTime time = SampleTime(n);
                Line(sb, Stamp(time) + " " + string.Join(" ", s.Channels.Select(c => Hex(c, Code(c, Value(c, time))))));
            }
            return sb.ToString();
        }

        // Alarm and test events between sample n and sample n + 1, in time order.
        private IEnumerable<string> Events(Sensor s, long n)
        {
            DateTime t0 = SampleTime(n);
            int store = _options.Store;
            List<KeyValuePair<DateTime, string>> events = new List<KeyValuePair<DateTime, string>>();
            for (int i = 0; i < s.Channels.Length; i++)
            {
                Channel c = s.Channels[i];
                double v0 = Reading(c, t0);
                double v1 = Reading(c, SampleTime(n + 1));
                string s0 = State(c, v0);
                string s1 = State(c, v1);
                if (s0 == s1)
                    continue;
                if (s0 != "NEITHER")
                    events.Add(Event(t0, Crossing(s0 == "HIGH" ? c.High.Value : c.Low.Value, v0, v1), "Alarm", (i + 1) + " " + s0 + " end"));
                if (s1 != "NEITHER")
                    events.Add(Event(t0, Crossing(s1 == "HIGH" ? c.High.Value : c.Low.Value, v0, v1), "Alarm", (i + 1) + " " + s1 + " start"));
            }
            // A self-test once every 100 samples.
            if (n % 100 == 0)
            {
                events.Add(Event(t0, Math.Max(1, store / 4), "Test", "start"));
                events.Add(Event(t0, Math.Max(1, store / 2), "Test", "end"));
            }
            return events.OrderBy(e => e.Key).Select(e => e.Value);
        }

        // Seconds after the earlier sample at which the value, linear between samples, reaches the limit.
        private int Crossing(double limit, double v0, double v1)
        {
            double f = (limit - v0) / (v1 - v0);
            return Math.Max(1, Math.Min(_options.Store, (int)Math.Round(f * _options.Store)));
        }

        private static KeyValuePair<DateTime, string> Event(DateTime t0, int seconds, string kind, string text)
        {
            DateTime t = t0.AddSeconds(seconds);
            return new KeyValuePair<DateTime, string>(t, kind + " " + Stamp(t) + " " + text);
        }

        private double Value(Channel c, DateTime time)
        {
            double t = (time - Epoch).TotalSeconds;
            return c.Mean + c.Swing * Math.Sin(2 * Math.PI * t / _options.Period + c.Phase);
        }

        // The value as the client decodes it from the code, so limits agree with the codes.
        private double Reading(Channel c, DateTime time)
        {
            int code = Code(c, Value(c, time));
            return c.MinValue + (code - c.MinCode) * (c.MaxValue - c.MinValue) / (c.MaxCode - c.MinCode);
        }

        private static int Code(Channel c, double value)
        {
            double code = c.MinCode + (value - c.MinValue) * (c.MaxCode - c.MinCode) / (c.MaxValue - c.MinValue);
            return (int)Math.Max(c.MinCode, Math.Min(c.MaxCode, Math.Round(code)));
        }

        private static string Hex(Channel c, int code)
        {
            long mask = (1L << c.Bits) - 1;
            return (code & mask).ToString("X" + Math.Max(4, (c.Bits + 3) / 4), Inv);
        }

        private static string State(Channel c, double value)
        {
            if (c.High.HasValue && value > c.High.Value)
                return "HIGH";
            if (c.Low.HasValue && value < c.Low.Value)
                return "LOW";
            return "NEITHER";
        }

        private long LastSample()
        {
            return (long)Math.Floor((DateTime.Now - Epoch).TotalSeconds / _options.Store);
        }

        private DateTime SampleTime(long n)
        {
            return Epoch.AddSeconds((double)n * _options.Store);
        }

        private static bool TryParseStamp(string date, string time, out DateTime stamp)
        {
            stamp = DateTime.MinValue;
            string[] d = date.Split('/');
            string[] t = time.Split(':');
            if (d.Length != 3 || t.Length != 3)
                return false;
            try
            {
                stamp = new DateTime(2000 + int.Parse(d[2], Inv), int.Parse(d[0], Inv), int.Parse(d[1], Inv),
                    int.Parse(t[0], Inv), int.Parse(t[1], Inv), int.Parse(t[2], Inv));
                return true;
            }
            catch (Exception e) when (e is FormatException || e is OverflowException || e is ArgumentOutOfRangeException)
            {
                return false;
            }
        }

        private static string Stamp(DateTime t)
        {
            return t.ToString("MM/dd/yy HH:mm:ss", Inv);
        }

        private static string Num(double value)
        {
            return value.ToString("0.0###", Inv);
        }

        private static string Limit(double? value)
        {
            return value.HasValue ? value.Value.ToString("0.0###", Inv) : "none";
        }

        private static void Line(StringBuilder sb, string text)
        {
            sb.Append(text).Append("\r\n");
        }

        private static string Lines(params string[] lines)
        {
            StringBuilder sb = new StringBuilder();
            foreach (string line in lines)
                Line(sb, line);
            return sb.ToString();
        }
    }
}
