// Stands in for the system-board MCU: runs the MCU stand-in as its own process on 127.0.0.1.
using System;
using System.Threading;

namespace McuStandIn
{
    static class Program
    {
        static int Main(string[] args)
        {
            int port = args.Length > 0 ? int.Parse(args[0]) : 13000;
            McuServer server = new McuServer(port);
            server.Start();
            Console.WriteLine("MCU stand-in listening on 127.0.0.1:{0} (Ctrl-C stops it)", server.Port);
            Thread.Sleep(Timeout.Infinite);
            return 0;
        }
    }
}
