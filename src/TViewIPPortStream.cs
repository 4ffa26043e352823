using System;
using System.Net.Sockets;

namespace TView
{
    /// <summary>
    /// TCP connection to a device at "host:port". Every command opens its own socket
    /// (OpenSocket) and the device closes it after its reply.
    /// </summary>
    public class TViewIPPortStream : TViewStream
    {
        private const int CONNECT_TIMEOUT = 3000;
        private readonly string _host;
        private readonly string _port;
        private TcpClient _client;

        public TViewIPPortStream(DevicePort port) : base(port)
        {
            int colon = port.Address.LastIndexOf(':');
            _host = port.Address.Substring(0, colon);
            _port = port.Address.Substring(colon + 1);
        }

        /// <summary>
        /// Nothing stays open for a whole operation: each command opens its own socket.
        /// </summary>
        public override void Open()
        {
        }

        public override void Close()
        {
            CloseSocket();
        }

        public void OpenSocket()
        {
            CloseSocket();
            TcpClient client = new TcpClient();
            IAsyncResult connect = client.BeginConnect(_host, Convert.ToInt32(_port), null, null);
            if (!connect.AsyncWaitHandle.WaitOne(CONNECT_TIMEOUT))
            {
                client.Close();
                throw new SocketException((int)SocketError.TimedOut);
            }
            client.EndConnect(connect);
            _client = client;
        }

        public void CloseSocket()
        {
            if (_client != null)
            {
                _client.Close();
                _client = null;
            }
        }

        public override void Write(byte[] bytes, int count)
        {
            _client.GetStream().Write(bytes, 0, count);
        }

        public override int Read(byte[] buffer, int timeout_ms)
        {
            if (!_client.Client.Poll(timeout_ms * 1000, SelectMode.SelectRead)) return -1;
            return _client.Client.Receive(buffer);
        }
    }
}
