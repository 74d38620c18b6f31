// Runs the game-server stand-in on its own: `dotnet run --project stubs/GameServer [address] [port]`.
// The address and port are its setting; without them it listens where the host looks by default
// (Host.Scenes.ServerAddress and ServerPort). It prints each request and runs until Enter or Ctrl+C.
using System;
using System.Threading;

namespace GameServer
{
    public static class Program
    {
        const string DefaultAddress = "127.0.0.1";
        const int DefaultPort = 14242;

        public static void Main(string[] args)
        {
            string address = args.Length > 0 ? args[0] : DefaultAddress;
            int port = args.Length > 1 ? int.Parse(args[1]) : DefaultPort;
            var server = new Server(address, port) { Verbose = true };
            server.Start();
            Console.WriteLine("Game server stand-in listening on {0}:{1}", address, server.Port);

            if (Console.IsInputRedirected)
            {
                Thread.Sleep(Timeout.Infinite);
            }
            Console.ReadLine();
            server.Stop();
        }
    }
}
