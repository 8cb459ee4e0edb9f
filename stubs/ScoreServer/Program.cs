// Stands in for the game's online score server: starts Server beside the host.
// Usage: dotnet run --project stubs/ScoreServer [-- --port N] [--settings path/to/R_SETTINGS.json] [--rows N]
// The port comes from --port, else SCORE_SERVER_PORT, else the URL base of the settings' high-score keys.
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;

namespace ScoreServer
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            string settingsPath = null;
            string portText = Environment.GetEnvironmentVariable("SCORE_SERVER_PORT");
            int maxRows = 100;
            for (int i = 0; i + 1 < args.Length; i += 2)
            {
                if (args[i] == "--port") portText = args[i + 1];
                else if (args[i] == "--settings") settingsPath = args[i + 1];
                else if (args[i] == "--rows") maxRows = int.Parse(args[i + 1]);
                else { Console.Error.WriteLine("Unknown option " + args[i]); return 2; }
            }

            settingsPath = settingsPath ?? FindSettings(Directory.GetCurrentDirectory()) ?? FindSettings(AppContext.BaseDirectory);
            if (settingsPath == null || !File.Exists(settingsPath))
            {
                Console.Error.WriteLine("No settings file; pass --settings path/to/R_SETTINGS.json");
                return 1;
            }
            Dictionary<string, string> keys = Server.TableKeysFromSettings(File.ReadAllText(settingsPath), out string urlBase);
            int port = !string.IsNullOrEmpty(portText) ? int.Parse(portText) : (urlBase != null ? new Uri(urlBase).Port : 0);
            if (port <= 0)
            {
                Console.Error.WriteLine("No port; pass --port N or set SCORE_SERVER_PORT");
                return 1;
            }

            Server server = new Server(keys, maxRows);
            server.Start(port);
            Console.WriteLine("Score server stand-in on http://127.0.0.1:" + port + "/ with " + keys.Count + " tables from " + settingsPath + ". Ctrl+C stops it.");

            ManualResetEventSlim done = new ManualResetEventSlim();
            Console.CancelKeyPress += (s, e) => { e.Cancel = true; done.Set(); };
            done.Wait();
            server.Stop();
            return 0;
        }

        /// <summary>Walks up to the folder holding Game.sln and returns its Assets/Resources/R_SETTINGS.json.</summary>
        static string FindSettings(string from)
        {
            for (DirectoryInfo d = new DirectoryInfo(from); d != null; d = d.Parent)
            {
                if (File.Exists(Path.Combine(d.FullName, "Game.sln")))
                    return Path.Combine(d.FullName, "Assets", "Resources", "R_SETTINGS.json");
            }
            return null;
        }
    }
}
