// Stand-in for the church's heating controller (a device): the TCP server, one client at a time,
// each request read with ProtocolFraming.Decode and answered in a single send.
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using XPortProtocolV2;

namespace Controller
{
    public class ControllerServer
    {
        private readonly ControllerState _state;
        private TcpListener _listener;

        public ControllerServer(ControllerState state)
        {
            _state = state;
        }

        public int Port => ((IPEndPoint)_listener.LocalEndpoint).Port;

        public void Start(int port)
        {
            _listener = new TcpListener(IPAddress.Loopback, port);
            _listener.Start();
            new Thread(Serve) { IsBackground = true }.Start();
        }

        public void Stop()
        {
            _listener.Stop();
        }

        private void Serve()
        {
            try
            {
                while (true)
                {
                    using (var client = _listener.AcceptTcpClient())
                    {
                        Talk(client.GetStream());
                    }
                }
            }
            catch (Exception e) when (e is SocketException || e is ObjectDisposedException)
            {
                // stopped
            }
        }

        private void Talk(NetworkStream stream)
        {
            var framing = new ProtocolFraming();
            var buffer = new byte[1024];
            try
            {
                int count;
                while ((count = stream.Read(buffer, 0, buffer.Length)) > 0)
                {
                    var received = buffer.Take(count).ToArray();
                    while (framing.Decode(received, out var command, out var payload))
                    {
                        var reply = _state.Answer(command, payload);
                        stream.Write(reply, 0, reply.Length);
                        received = new byte[0];
                    }
                }
            }
            catch (IOException)
            {
                // the client went away
            }
        }
    }
}
