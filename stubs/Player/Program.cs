// The player: plays Unity's part for the game. It registers a builder for each scene, loads the
// first scene, runs frames in real time and reads one command a line from standard input.
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Threading;
using UnityEngine;

namespace GamePlayer
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            PlayerPrefs.FilePath = Environment.GetEnvironmentVariable("GAME_PREFS") ?? Path.GetFullPath("playerprefs.txt");
            var session = new Session(Console.Out, true);
            Session.Boot(args.Length > 0 ? args[0] : "_GameLoaderScene");

            var lines = new BlockingCollection<string>();
            new Thread(() =>
            {
                string line;
                while ((line = Console.In.ReadLine()) != null) lines.Add(line);
                lines.CompleteAdding();
            }) { IsBackground = true }.Start();

            while (!Host.QuitRequested)
            {
                string line;
                if (lines.TryTake(out line))
                {
                    Console.WriteLine("> " + line);
                    if (!session.Execute(line)) break;
                }
                else if (lines.IsCompleted) break;
                else session.Run(Session.FrameTime);
            }
            Host.Broadcast("OnApplicationQuit", null);
            PlayerPrefs.Save();
            return 0;
        }
    }
}
