/*
 * Starts an in-process controller server on a free loopback port, connects the program's socket to
 * it and sets up an admin-or-chosen session, all of which Dispose closes again. The assembly
 * attribute makes the tests run one at a time, so servers and shared settings do not overlap
 * between them. Beside it are a region manager that records navigation requests and a socket
 * wrapper that counts sends.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Controller;
using DorvaDor.Services.Session;
using Prism.Regions;
using Shared;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace DorvaDor.Tests
{
    /// <summary>The controller stand-in on a free port of 127.0.0.1, the program's socket connected to it and a session.</summary>
    public sealed class TestController : IDisposable
    {
        private readonly ControllerServer _server;

        /// <summary>
        /// Each extra setting is written as "key=value". It overrides or adds a key read from
        /// controller.settings. An entry with no "=" makes setting[1] throw.
        /// </summary>
        public TestController(UserTypeEnum userType = UserTypeEnum.Admin, params string[] settings)
        {
            var values = ControllerState.ReadSettings("controller.settings");
            foreach (var setting in settings.Select(x => x.Split('=')))
            {
                values[setting[0]] = setting[1];
            }

            _server = new ControllerServer(new ControllerState(values));
            // Port 0 lets the system pick a free port, which Port then reports for the connect.
            _server.Start(0);
            Assert.True(Socket.Connect("127.0.0.1", _server.Port));

            Session.SetInterfaceVersion(20);
            Session.SetUserType(userType, userType.ToString());
        }

        public OnDeviceSocketWindows Socket { get; } = new OnDeviceSocketWindows();

        public SessionService Session { get; } = new SessionService();

        /// <summary>
        /// Each access wraps the same Socket in a new SharedComFunc.
        /// </summary>
        public SharedComFunc ComFunc => new SharedComFunc(Socket);

        public void Dispose()
        {
            // The client side is closed before the server stops.
            Socket.Close();
            _server.Stop();
        }

        /// <summary>A screen that updates from a timer: wait for its value, bounded.</summary>
        public static void WaitFor(Func<bool> condition)
        {
            // The timer-driven screens get up to 20 seconds, polled every 20 ms.
            var until = DateTime.Now.AddSeconds(20);
            while (!condition() && DateTime.Now < until)
            {
                Thread.Sleep(20);
            }
            // The condition is checked once more, so a timeout shows up as a failed assertion.
            Assert.True(condition());
        }
    }

    /// <summary>
    /// This records navigation requests instead of carrying them out, so a test can check region,
    /// view and parameters.
    /// </summary>
    public class RecordingRegionManager : IRegionManager
    {
        public List<(string Region, string Source, NavigationParameters Parameters)> Requests { get; } =
            new List<(string, string, NavigationParameters)>();

        public void RequestNavigate(string regionName, string source)
        {
            // The two-argument form is recorded with an empty parameter set, not null.
            RequestNavigate(regionName, source, new NavigationParameters());
        }

        public void RequestNavigate(string regionName, string source, NavigationParameters navigationParameters)
        {
            Requests.Add((regionName, source, navigationParameters));
        }
    }

    /// <summary>The program's socket, counting the requests that a screen sends through it.</summary>
    public class CountingSocket : IOnDeviceSocket
    {
        private readonly IOnDeviceSocket _socket;
        private int _requests;

        public CountingSocket(IOnDeviceSocket socket)
        {
            _socket = socket;
        }

        public int Requests => _requests;

        public bool Connect(string ip, int port) => _socket.Connect(ip, port);

        public int Send(byte[] data)
        {
            // Only sends are counted. The increment is atomic so that sends from other threads,
            // such as a screen's timer, are not lost.
            Interlocked.Increment(ref _requests);
            return _socket.Send(data);
        }

        public int Receive(byte[] buffer) => _socket.Receive(buffer);

        public int Receive(byte[] buffer, int total, int bytesToRead) => _socket.Receive(buffer, total, bytesToRead);

        public void Close() => _socket.Close();
    }
}
