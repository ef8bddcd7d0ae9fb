using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.Loader;
using System.Threading;
#pragma warning disable CA2255
using GamePlayer;
using UnityEngine;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace Game.Tests
{
    /// <summary>
    /// Runs each test in a fresh load of the game, so no static state of the game or the engine
    /// stand-in carries from one test to the next. A test body is a lambda that captures nothing.
    /// </summary>
    public static class Isolated
    {
        static readonly string[] Own = { "Game", "UnityEngine", "Plugins", "Player", "Game.Tests" };

        class Context : AssemblyLoadContext
        {
            public Context() : base(true) { }
            protected override Assembly Load(AssemblyName name)
            {
                return Own.Contains(name.Name) ? LoadFromAssemblyPath(Path.Combine(AppContext.BaseDirectory, name.Name + ".dll")) : null;
            }
        }

        public static void Run(Action body)
        {
            var context = new Context();
            try
            {
                var asm = context.LoadFromAssemblyName(typeof(Isolated).Assembly.GetName());
                var method = asm.ManifestModule.ResolveMethod(body.Method.MetadataToken);
                var target = method.IsStatic ? null : RuntimeHelpers.GetUninitializedObject(method.DeclaringType);
                try { method.Invoke(target, null); }
                catch (TargetInvocationException e) { System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(e.InnerException).Throw(); }
            }
            finally { context.Unload(); }
        }
    }

    /// <summary>The game as a test plays it: the player's scenes and commands, frames run at once.</summary>
    public static class Play
    {
        public static readonly StringWriter Screen = new StringWriter();
        public static readonly Session Session = new Session(Screen, false);

        /// <summary>Starts the game afresh at a scene, prefs in memory and empty.</summary>
        public static void Boot(string scene, int seed = 1)
        {
            Console.SetError(TextWriter.Null);
            PlayerPrefs.FilePath = null;
            UnityEngine.Random.InitState(seed);
            Session.Boot(scene);
        }

        /// <summary>Starts at the loader and waits until the map and popups are up.</summary>
        public static void StartGame()
        {
            Boot("_GameLoaderScene");
            Session.Run(2f);
        }

        public static void Do(params string[] commands)
        {
            foreach (var c in commands) Session.Execute(c);
        }

        public static void Wait(float seconds) { Session.Run(seconds); }

        /// <summary>Runs frames until the condition holds, in real time too (for HTTP), or fails.</summary>
        public static void Until(Func<bool> condition, float seconds = 10f)
        {
            var watch = Stopwatch.StartNew();
            while (!condition())
            {
                if (watch.Elapsed.TotalSeconds > seconds) throw new TimeoutException("condition not met in " + seconds + " s");
                Session.Run(1f / 30f);
                Thread.Sleep(5);
            }
        }

        /// <summary>What `show` prints now.</summary>
        public static string Shown()
        {
            Screen.GetStringBuilder().Clear();
            Session.Show();
            return Screen.ToString();
        }

        public static T Find<T>(string path) where T : Component
        {
            return Session.Find(path).GetComponent<T>();
        }
    }

    /// <summary>The game's server stand-in, started once for the test run on a free port; the
    /// game's fixed address reaches it through the proxy setting.</summary>
    public static class Server
    {
        static Process process;

        [ModuleInitializer]
        internal static void Start()
        {
            if (Environment.GetEnvironmentVariable("GAME_TEST_SERVER") != null) return;
            Environment.SetEnvironmentVariable("GAME_TEST_SERVER", "1");
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            var info = new ProcessStartInfo("dotnet", Path.Combine(AppContext.BaseDirectory, "ApiServer.dll") + " " + port)
            {
                RedirectStandardOutput = true,
                UseShellExecute = false
            };
            process = Process.Start(info);
            process.StandardOutput.ReadLine();
            Environment.SetEnvironmentVariable("http_proxy", "http://127.0.0.1:" + port);
            AppDomain.CurrentDomain.ProcessExit += (s, e) => process.Kill();
        }
    }
}
