// Stand-in for Unity's UnityEngine.PlayerPrefs: kept in memory, read from a file under persistentDataPath and
// written back to it when the program ends, as Unity saves prefs on quit.
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;

namespace UnityEngine
{
    public static class PlayerPrefs
    {
        static Dictionary<string, string> store;
        static bool persist = true;

        static string FilePath => Path.Combine(Application.persistentDataPath, "playerprefs.json");

        static Dictionary<string, string> Store
        {
            get
            {
                if (store == null)
                {
                    store = File.Exists(FilePath) ? JsonConvert.DeserializeObject<Dictionary<string, string>>(File.ReadAllText(FilePath)) : new Dictionary<string, string>();
                    System.AppDomain.CurrentDomain.ProcessExit += (s, e) => { if (persist) File.WriteAllText(FilePath, JsonConvert.SerializeObject(store)); };
                }
                return store;
            }
        }

        public static void SetString(string key, string value) => Store[key] = value ?? "";
        public static string GetString(string key, string defaultValue = "") => Store.TryGetValue(key, out var v) ? v : defaultValue;
        public static bool HasKey(string key) => Store.ContainsKey(key);
        public static void DeleteKey(string key) => Store.Remove(key);
        public static void DeleteAll() => Store.Clear();

        // Engine.Reset: tests start from empty prefs and leave the file alone.
        internal static void ResetMemory() { store = new Dictionary<string, string>(); persist = false; }
    }
}
