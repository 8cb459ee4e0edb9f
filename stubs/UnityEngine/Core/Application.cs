// Stand-in for Unity's UnityEngine.Application, Screen and SystemInfo (a player build on a landscape desktop screen).
using System;
using System.IO;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    public enum RuntimePlatform { OSXPlayer = 1, WindowsPlayer = 2, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13 }
    public enum NetworkReachability { NotReachable = 0, ReachableViaCarrierDataNetwork = 1, ReachableViaLocalAreaNetwork = 2 }
    public enum SystemLanguage { Afrikaans, Arabic, Basque, Belarusian, Bulgarian, Catalan, Chinese, Czech, Danish, Dutch, English, Estonian, Faroese, Finnish, French, German, Greek, Hebrew, Hungarian, Icelandic, Indonesian, Italian, Japanese, Korean, Latvian, Lithuanian, Norwegian, Polish, Portuguese, Romanian, Russian, SerboCroatian, Slovak, Slovenian, Spanish, Swedish, Thai, Turkish, Ukrainian, Vietnamese, ChineseSimplified, ChineseTraditional, Unknown }

    public static class Application
    {
        static string repoRoot, persistent;

        // The folder holding Game.sln, found by walking up from the running assembly (or, for builds placed outside
        // the repo, from where this file was compiled, then from the working directory).
        internal static string RepoRoot => repoRoot ??= FindRoot(AppContext.BaseDirectory) ?? FindRoot(SourceDir()) ?? FindRoot(Directory.GetCurrentDirectory()) ?? Directory.GetCurrentDirectory();

        static string SourceDir([CallerFilePath] string path = "") => Path.GetDirectoryName(path);

        static string FindRoot(string start)
        {
            if (string.IsNullOrEmpty(start) || !Directory.Exists(start)) return null;
            for (var d = new DirectoryInfo(start); d != null; d = d.Parent)
                if (File.Exists(Path.Combine(d.FullName, "Game.sln"))) return d.FullName;
            return null;
        }

        public static string dataPath => Path.Combine(RepoRoot, "Assets");
        public static string persistentDataPath
        {
            get
            {
                if (persistent == null)
                {
                    persistent = Path.Combine(Path.GetTempPath(), "game-persistent-data");
                    Directory.CreateDirectory(persistent);
                }
                return persistent;
            }
        }
        public static bool isEditor => false;
        public static RuntimePlatform platform => OperatingSystem.IsWindows() ? RuntimePlatform.WindowsPlayer : OperatingSystem.IsMacOS() ? RuntimePlatform.OSXPlayer : RuntimePlatform.LinuxPlayer;
        /// <summary>
        /// Fixed at LAN in this stub, unlike Unity, which reports the device's actual connection.
        /// </summary>
        public static NetworkReachability internetReachability => NetworkReachability.ReachableViaLocalAreaNetwork;
        public static string version => "1.0";
        public static string productName => "Game";
        public static int targetFrameRate { get; set; } = -1;
        public static bool runInBackground { get; set; }
        /// <summary>
        /// Always English here, unlike Unity, which reports the operating system's language.
        /// </summary>
        public static SystemLanguage systemLanguage => SystemLanguage.English;
        /// <summary>
        /// Only logs the address, while Unity opens it in the browser or matching app.
        /// </summary>
        public static void OpenURL(string url) => Debug.Log("OpenURL: " + url);
    }

    // Tests may set the size; it starts at 1920x1080 (landscape) on each Engine.Reset.
    public static class Screen
    {
        public static int width { get; set; } = 1920;
        public static int height { get; set; } = 1080;
        public static float dpi { get; set; } = 96f;
        public static int sleepTimeout { get; set; } = -2;
        internal static void Reset() { width = 1920; height = 1080; dpi = 96f; sleepTimeout = -2; }
    }

    public static class SystemInfo
    {
        /// <summary>
        /// A new value each process here, unlike Unity, where the identifier stays the same across
        /// runs on one device.
        /// </summary>
        static readonly string deviceId = Guid.NewGuid().ToString("N");
        public static string operatingSystem => Environment.OSVersion.ToString();
        public static int maxTextureSize => 8192;
        public static string deviceUniqueIdentifier => deviceId;
        public static string deviceName => Environment.MachineName;
        public static string deviceModel => "PC";
    }
}
