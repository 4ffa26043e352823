/*
 * Runs a loopback SMTP server for tests that send mail. One background thread accepts connections
 * and starts a thread per client, so several sessions can run at once. Each session answers the
 * commands a client sends: it records the credentials of the latest AUTH and queues each DATA
 * body. WaitForMessage takes queued bodies out in arrival order, blocking until one arrives or the
 * timeout passes.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace TView.Tests
{
    /// <summary>
    /// A tiny SMTP server on 127.0.0.1 for the tests: accepts every message and keeps its DATA
    /// text, and the user and password of an AUTH PLAIN or AUTH LOGIN.
    /// </summary>
    sealed class SmtpListener : IDisposable
    {
        private readonly TcpListener _listener = new TcpListener(IPAddress.Loopback, 0);
        /// <summary>
        /// Shared by the session threads and the test thread; it is also the monitor that
        /// WaitForMessage waits on and Serve pulses.
        /// </summary>
        private readonly List<string> _messages = new List<string>();

        /// <summary>
        /// Holds "user:password" from the most recent AUTH on any connection.
        /// </summary>
        public string Credentials { get; private set; }
        public int Port => ((IPEndPoint)_listener.LocalEndpoint).Port;

        public SmtpListener()
        {
            _listener.Start();
            new Thread(Accept) { IsBackground = true }.Start();
        }

        public void Dispose() => _listener.Stop();

        /// <summary>The next message not yet taken, or null when none comes in time.</summary>
        public string WaitForMessage(int timeout_ms)
        {
            lock (_messages)
            {
                // The deadline is fixed once, so wakeups without a new message do not extend the
                // total wait.
                DateTime end = DateTime.Now.AddMilliseconds(timeout_ms);
                while (_messages.Count == 0 && DateTime.Now < end)
                    Monitor.Wait(_messages, end - DateTime.Now);
                if (_messages.Count == 0)
                    return null;
                string message = _messages[0];
                _messages.RemoveAt(0);
                return message;
            }
        }

        private void Accept()
        {
            try
            {
                while (true)
                {
                    TcpClient client = _listener.AcceptTcpClient();
                    // Each client gets its own thread, so one slow session does not block the next
                    // accept.
                    new Thread(() => Serve(client)) { IsBackground = true }.Start();
                }
            }
            catch (Exception) { }
        }

        private static string Decode(string base64) => Encoding.UTF8.GetString(Convert.FromBase64String(base64));

        private void Serve(TcpClient client)
        {
            using (client)
            {
                StreamReader reader = new StreamReader(client.GetStream(), Encoding.UTF8);
                // No byte order mark is written, so the greeting is the first thing the client
                // reads; CR LF line ends and AutoFlush send each reply at once.
                StreamWriter writer = new StreamWriter(client.GetStream(), new UTF8Encoding(false)) { AutoFlush = true, NewLine = "\r\n" };
                writer.WriteLine("220 localhost ESMTP");
                string line;
                while ((line = reader.ReadLine()) != null)
                {
                    string[] words = line.Split(' ');
                    string verb = words[0].ToUpperInvariant();
                    // The "250-" lines continue a multi-line reply, and the last line begins "250
                    // ".
                    if (verb == "EHLO")
                        writer.Write("250-localhost\r\n250-AUTH PLAIN LOGIN\r\n250 OK\r\n");
                    else if (verb == "AUTH" && words[1].ToUpperInvariant() == "PLAIN")
                    {
                        // Without an initial response, an empty 334 challenge asks for the payload
                        // on the next line.
                        if (words.Length < 3) writer.WriteLine("334 ");
                        // The payload splits on NUL into authorization id, user and password;
                        // "\0me\0pw" gives "", "me", "pw", stored as "me:pw".
                        string[] parts = Decode(words.Length < 3 ? reader.ReadLine() : words[2]).Split('\0');
                        Credentials = parts[1] + ":" + parts[2];
                        writer.WriteLine("235 OK");
                    }
                    else if (verb == "AUTH")
                    {
                        // Every AUTH mechanism other than PLAIN is handled as LOGIN: a user name,
                        // then a password, each base64 on its own line.
                        if (words.Length < 3) writer.WriteLine("334 VXNlcm5hbWU6");
                        string user = Decode(words.Length < 3 ? reader.ReadLine() : words[2]);
                        writer.WriteLine("334 UGFzc3dvcmQ6");
                        Credentials = user + ":" + Decode(reader.ReadLine());
                        writer.WriteLine("235 OK");
                    }
                    else if (verb == "DATA")
                    {
                        writer.WriteLine("354 End with .");
                        StringBuilder data = new StringBuilder();
                        while ((line = reader.ReadLine()) != null && line != ".")
                            data.AppendLine(line.StartsWith(".") ? line.Substring(1) : line);
                        lock (_messages)
                        {
                            _messages.Add(data.ToString());
                            // Wakes any WaitForMessage blocked on an empty queue.
                            Monitor.PulseAll(_messages);
                        }
                        writer.WriteLine("250 OK");
                    }
                    else if (verb == "QUIT")
                    {
                        writer.WriteLine("221 Bye");
                        // Returning disposes the client and closes the connection.
                        return;
                    }
                    else
                        writer.WriteLine("250 OK");
                }
            }
        }
    }
}
