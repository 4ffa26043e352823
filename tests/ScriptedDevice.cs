using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace TView.Tests
{
    /// <summary>
    /// Answers each command letter with the reply text the test gives it, one connection at a
    /// time, on 127.0.0.1; for replies the device stand-in would never send.
    /// </summary>
    public sealed class ScriptedDevice : IDisposable
    {
        /// <summary>
        /// Port 0 lets the system pick a free port, which Port reads back.
        /// </summary>
        private readonly TcpListener _listener = new TcpListener(IPAddress.Loopback, 0);
        private readonly Dictionary<char, string> _replies;

        public ScriptedDevice(Dictionary<char, string> replies)
        {
            _replies = replies;
            _listener.Start();
            new Thread(Serve) { IsBackground = true }.Start();
        }

        public int Port => ((IPEndPoint)_listener.LocalEndpoint).Port;

        public TViewStream Stream => TViewStreamFactory.GetTViewStream(new DeviceIPPort("127.0.0.1", Port.ToString()));

        public static string DeviceInfo(string firmware, int ports)
        {
            // Lines end in a bare newline here; Serve turns each into CR LF before sending.
            return "Type TV2N\nSerial SN9\nFirmware " + firmware + "\nPorts " + ports + "\n";
        }

        private void Serve()
        {
            try
            {
                while (true)
                {
                    using (TcpClient client = _listener.AcceptTcpClient())
                    {
                        NetworkStream stream = client.GetStream();
                        int command = stream.ReadByte();
                        string reply;
                        // A closed connection (-1) or a letter with no scripted reply gets
                        // "ERR\n".
                        if (command < 0 || !_replies.TryGetValue((char)command, out reply)) reply = "ERR\n";
                        byte[] bytes = Encoding.ASCII.GetBytes(reply.Replace("\n", "\r\n"));
                        stream.Write(bytes, 0, bytes.Length);
                    }
                }
            }
            // a listener stopped before the first accept says "Not listening"
            catch (Exception e) when (e is SocketException || e is ObjectDisposedException || e is InvalidOperationException) { }
        }

        public void Dispose()
        {
            // Stopping makes the blocked AcceptTcpClient throw, and Serve catches that and
            // returns.
            _listener.Stop();
        }
    }
}
