// Stand-in for Unity's UnityEngine.Resources and TextAsset: text assets come from Assets/Resources, others are blank placeholders.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace UnityEngine
{
    public class TextAsset : Object
    {
        readonly byte[] data;
        public TextAsset() : this("") { }
        public TextAsset(string text) { data = Encoding.UTF8.GetBytes(text ?? ""); }
        internal TextAsset(byte[] bytes) { data = bytes; }
        public string text => Encoding.UTF8.GetString(data).TrimStart('\uFEFF');
        public override string ToString() => text;
    }

    public static class Resources
    {
        static readonly string[] TextExtensions = { ".json", ".txt", ".bytes", ".csv", ".xml" };
        static readonly Dictionary<(string, Type), Object> loaded = new Dictionary<(string, Type), Object>();

        static string Folder => Path.Combine(Application.dataPath, "Resources");

        public static Object Load(string path) => Load(path, typeof(TextAsset));
        public static T Load<T>(string path) where T : Object => (T)Load(path, typeof(T));
        public static Object Load(string path, Type systemTypeInstance)
        {
            if (string.IsNullOrEmpty(path)) return null;
            if (systemTypeInstance == typeof(Object)) systemTypeInstance = typeof(TextAsset);
            if (loaded.TryGetValue((path, systemTypeInstance), out var cached) && cached) return cached;
            Object asset;
            // For any type other than TextAsset, a blank instance comes back whether or not an
            // asset exists at the path, while Unity returns null when the path holds no asset of
            // that type.
            if (systemTypeInstance == typeof(TextAsset))
            {
                var file = TextExtensions.Select(e => Path.Combine(Folder, path + e)).FirstOrDefault(File.Exists);
                if (file == null) return null;
                asset = new TextAsset(File.ReadAllBytes(file));
            }
            else asset = Placeholder(systemTypeInstance);
            if (asset == null) return null;
            asset.name = Path.GetFileName(path);
            return loaded[(path, systemTypeInstance)] = asset;
        }

        // A blank asset of that type. A GameObject (prefab) asset stays out of the scene and gets no messages until instantiated.
        static Object Placeholder(Type type)
        {
            if (type.IsAbstract) return null;
            if (type == typeof(GameObject)) return new GameObject("", false) { suspended = true };
            if (typeof(Component).IsAssignableFrom(type)) return new GameObject("", false) { suspended = true }.AddComponent(type);
            try { return (Object)Activator.CreateInstance(type, true); }
            catch (MissingMethodException) { return null; }
        }

        internal static void Clear() => loaded.Clear();

        public static void UnloadAsset(Object assetToUnload)
        {
            foreach (var k in loaded.Where(kv => ReferenceEquals(kv.Value, assetToUnload)).Select(kv => kv.Key).ToList()) loaded.Remove(k);
        }
    }
}
