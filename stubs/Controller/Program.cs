// Stand-in for the church's heating controller (a device): started with the port to listen on at 127.0.0.1,
// it answers the program from the settings file beside it.
using System;
using System.IO;
using System.Threading;

namespace Controller
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            var settingsFile = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "controller.settings");
            var server = new ControllerServer(ControllerState.Load(settingsFile));
            server.Start(int.Parse(args[0]));
            Console.WriteLine($"Controller stand-in listening on 127.0.0.1:{server.Port}");
            Thread.Sleep(Timeout.Infinite);
        }
    }
}
