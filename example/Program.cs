// The start (the engine's part): runs the level in real time (about 60 frames a second) and reads typed lines from stdin between frames.
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Threading;

namespace Example
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            bool online = Array.IndexOf(args, "--online") >= 0;
            ScoreRules.StartInHotPotato = Array.IndexOf(args, "--hotpotato") >= 0;
            bool podium = Array.IndexOf(args, "--podium") >= 0;
            UnityEngine.Debug.Quiet = true;
            Session session = new Session(Console.Out, online, podium ? 3 : 2);
            if (podium)
            {
                End.StartOnPodium(args);
            }
            Console.WriteLine((online ? "Online" : "Offline") + " level. " + Session.Help);

            BlockingCollection<string> lines = new BlockingCollection<string>();
            Thread reader = new Thread(() =>
            {
                string line;
                while ((line = Console.ReadLine()) != null)
                {
                    lines.Add(line);
                }
                lines.Add("quit");
            });
            reader.IsBackground = true;
            reader.Start();

            // The host's wall clock: it only paces the frames; the game reads time through the engine's Time.
            Stopwatch clock = Stopwatch.StartNew();
            double last = 0;
            while (!session.Quit)
            {
                double now = clock.Elapsed.TotalSeconds;
                session.Frame((float)Math.Min(now - last, 0.1));
                last = now;
                int wait = Math.Max(0, (int)((now + 1.0 / 60 - clock.Elapsed.TotalSeconds) * 1000));
                if (lines.TryTake(out string typed, wait))
                {
                    session.Run(typed);
                    while (lines.TryTake(out typed))
                    {
                        session.Run(typed);
                    }
                }
            }
            return 0;
        }
    }
}
