/*
 * Parses an optional "--server host:port" argument, builds a Host that sleeps 16 ms a frame, and
 * feeds it lines that a background thread reads from standard input into a BlockingCollection. The
 * main thread runs each queued command and prints its output, or waits one frame when the queue is
 * empty. The end of input queues "quit", so a piped script ends the loop.
 */
using System;
using System.Collections.Concurrent;
using System.Threading;

namespace Renredor.Example
{
    /// <summary>
    /// Starts at 00_Login and runs frames at about 60 a second, taking one command a line from
    /// standard input (typed or piped) on a reader thread.
    /// </summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            string server = "127.0.0.1:9050";
            // The loop stops before the last argument, so a trailing "--server" with no value is
            // ignored; if the flag is repeated, the last one wins.
            for (int i = 0; i < args.Length - 1; i++)
            {
                if (args[i] == "--server")
                {
                    server = args[i + 1];
                }
            }

            string[] parts = server.Split(':');
            var host = new Host(parts[0], int.Parse(parts[1]), frameMilliseconds: 16);

            var commands = new BlockingCollection<string>();
            var reader = new Thread(() =>
            {
                string line;
                while ((line = Console.ReadLine()) != null)
                {
                    commands.Add(line);
                }
                // Makes end of input stop the main loop as an explicit quit would.
                commands.Add("quit");
            }) { IsBackground = true };
            reader.Start();

            while (host.Running)
            {
                if (commands.TryTake(out string command))
                {
                    Console.Write(host.Execute(command));
                }
                else
                {
                    host.Wait(1f / 60f);
                }
            }
            return 0;
        }
    }
}
