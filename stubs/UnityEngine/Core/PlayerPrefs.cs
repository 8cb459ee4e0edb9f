// Stand-in for Unity's UnityEngine.PlayerPrefs: kept in memory, read from and written (on Save) to a file under persistentDataPath.
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using Newtonsoft.Json;

namespace UnityEngine
{
    public static class PlayerPrefs
    {
        // Each value is kept with its type, as Unity keeps ints, floats and strings apart.
        static readonly Dictionary<string, object> store = new Dictionary<string, object>();
        static readonly object fileLock = new object();
        static bool loaded;

        static string FilePath => Path.Combine(Application.persistentDataPath, "playerprefs.json");

        static Dictionary<string, object> Store
        {
            get
            {
                if (!loaded) { loaded = true; Load(); }
                return store;
            }
        }

        public static void SetInt(string key, int value) => Store[key] = value;
        public static void SetFloat(string key, float value) => Store[key] = value;
        public static void SetString(string key, string value) => Store[key] = value ?? "";
        public static int GetInt(string key, int defaultValue = 0) => Store.TryGetValue(key, out var v) && v is int i ? i : defaultValue;
        public static float GetFloat(string key, float defaultValue = 0f) => Store.TryGetValue(key, out var v) && v is float f ? f : defaultValue;
        public static string GetString(string key, string defaultValue = "") => Store.TryGetValue(key, out var v) && v is string s ? s : defaultValue;
        public static bool HasKey(string key) => Store.ContainsKey(key);
        public static void DeleteKey(string key) => Store.Remove(key);
        public static void DeleteAll() => Store.Clear();

        public static void Save()
        {
            var file = new Dictionary<string, string[]>();
            foreach (var kv in Store)
                file[kv.Key] = kv.Value is int i ? new[] { "int", i.ToString(CultureInfo.InvariantCulture) }
                             : kv.Value is float f ? new[] { "float", f.ToString("R", CultureInfo.InvariantCulture) }
                             : new[] { "string", (string)kv.Value };
            lock (fileLock) File.WriteAllText(FilePath, JsonConvert.SerializeObject(file, Formatting.Indented));
        }

        static void Load()
        {
            Dictionary<string, string[]> file;
            lock (fileLock)
            {
                if (!File.Exists(FilePath)) return;
                try { file = JsonConvert.DeserializeObject<Dictionary<string, string[]>>(File.ReadAllText(FilePath)); }
                catch (JsonException e) { Debug.LogWarning("PlayerPrefs file unreadable: " + e.Message); return; }
            }
            foreach (var kv in file ?? new Dictionary<string, string[]>())
                store[kv.Key] = kv.Value[0] == "int" ? int.Parse(kv.Value[1], CultureInfo.InvariantCulture)
                              : kv.Value[0] == "float" ? (object)float.Parse(kv.Value[1], CultureInfo.InvariantCulture)
                              : kv.Value[1];
        }

        // Engine.Reset: tests start from empty prefs (the file is left alone).
        internal static void ResetMemory() { store.Clear(); loaded = true; }
    }
}
