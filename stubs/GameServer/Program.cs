// Stand-in for the game server: its command line. Starts the server on a loopback address and runs
// until Ctrl+C or SIGTERM.
using System;
using System.Runtime.InteropServices;
using System.Threading;

namespace Renredor.GameServer
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            string address = "127.0.0.1";
            int port = 9050;
            for (int i = 0; i < args.Length; i++)
            {
                string value = i + 1 < args.Length ? args[i + 1] : null;
                if (args[i] == "--address" && value != null)
                {
                    address = value;
                    i++;
                }
                else if (args[i] == "--port" && value != null && int.TryParse(value, out port) && port >= 0 && port <= 65535)
                {
                    i++;
                }
                else
                {
                    Console.Error.WriteLine("Usage: GameServer [--address 127.0.0.1] [--port 9050]");
                    return 2;
                }
            }

            var server = new Server();
            try
            {
                server.Start(address, port);
            }
            catch (ArgumentException e)
            {
                Console.Error.WriteLine(e.Message);
                return 1;
            }
            catch (InvalidOperationException e)
            {
                Console.Error.WriteLine(e.Message);
                return 1;
            }

            Console.WriteLine($"Listening on {address}:{server.Port}");
            using var stop = new ManualResetEventSlim();
            Action<PosixSignalContext> onSignal = context =>
            {
                context.Cancel = true;
                stop.Set();
            };
            using var sigint = PosixSignalRegistration.Create(PosixSignal.SIGINT, onSignal);
            using var sigterm = PosixSignalRegistration.Create(PosixSignal.SIGTERM, onSignal);
            stop.Wait();

            server.Stop();
            Console.WriteLine("Stopped.");
            return 0;
        }
    }
}
