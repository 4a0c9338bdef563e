// Stand-in for the game's server: the console start (flag --port N) of GameServer.
using System;
using System.Threading;

namespace MidaFenServer
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            int port = 8099;
            for (int i = 0; i + 1 < args.Length; i++)
            {
                if (args[i] == "--port") port = int.Parse(args[++i]);
            }
            var server = new GameServer();
            server.Start(port);
            var stop = new ManualResetEvent(false);
            Console.CancelKeyPress += (s, e) => { e.Cancel = true; stop.Set(); };
            AppDomain.CurrentDomain.ProcessExit += (s, e) => stop.Set();
            stop.WaitOne();
            server.Stop();
            return 0;
        }
    }
}
