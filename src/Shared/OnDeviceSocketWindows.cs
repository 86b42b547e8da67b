/*
 * TCP implementation of IOnDeviceSocket that reports failures as return values rather than
 * exceptions: Connect returns false, Send and Receive return -1, and Close swallows errors.
 * Connect creates the socket, so a Send or Receive before a successful Connect hits a null socket
 * inside its try and returns -1. Close and an explicit Dispose both disconnect a connected socket
 * and then close it.
 */
using System;
using System.Linq;
using System.Net;
using System.Net.Sockets;

namespace Shared
{
    public class OnDeviceSocketWindows : Disposable, IOnDeviceSocket
    {
        private Socket _socket;

        public void Close()
        {
            if (_socket != null)
            {
                try
                {
                    if (_socket.Connected)
                    {
                        _socket.Disconnect(false);
                    }
                    _socket.Close();
                }
                catch (Exception ex)
                {
                }
            }

        }

        public bool Connect(string ipOrHostname, int port)
        {
            try
            {
                // A literal IP address skips DNS. Otherwise the first resolved address is used,
                // and if none resolves, the null address makes IPEndPoint throw, so Connect
                // returns false.
                if (!IPAddress.TryParse(ipOrHostname, out IPAddress ip))
                {
                    ip = Dns.GetHostEntry(ipOrHostname).AddressList.FirstOrDefault();
                }

                var endPoint = new IPEndPoint(ip, port);

                _socket = new Socket(endPoint.AddressFamily, SocketType.Stream, ProtocolType.Tcp);
                // With these 5000 ms timeouts, a stalled Send or Receive throws after five seconds
                // and is reported as -1.
                _socket.ReceiveTimeout = 5000;
                _socket.SendTimeout = 5000;
                _socket.Connect(endPoint);
            }
            catch (Exception ex)
            {
                _socket?.Close();
                return false;
            }

            return true;
        }

        public int Receive(byte[] buffer)
        {
            try
            {
                return _socket.Receive(buffer);
            }
            catch (Exception ex)
            {
                return -1;
            }
        }

        public int Receive(byte[] buffer, int total, int bytesToRead)
        {
            try
            {
                // Reads at most bytesToRead bytes into buffer, starting at offset total. It
                // returns the number of bytes that arrived, 0 when the peer closed the connection,
                // or -1 on error.
                return _socket.Receive(buffer, total, bytesToRead, SocketFlags.None);
            }
            catch (Exception ex)
            {
                return -1;
            }
        }

        public int Send(byte[] buffer)
        {
            try
            {
                return _socket.Send(buffer);
            }
            catch (Exception ex)
            {
                return -1;
            }
        }

        protected override void OnDispose(bool disposing)
        {

            // When called from the finalizer, disposing is false and the socket is left alone,
            // because other managed objects may already have been finalized.
            if (!disposing)
            {
                return;
            }

            if (_socket != null && _socket.Connected)
            {
                _socket.Disconnect(false);
            }
            _socket?.Close();
        }
    }
}
