/*
 * Saves text files into the Resources folder under Application.dataPath and loads or unloads them
 * through Unity's Resources API; Save appends an extension from ResourceType while Load takes the
 * bare name, so the same name round-trips.
 */
using UnityEngine;
using System.IO;

public static class ResourcesUtils
{
#region Enums
    public enum ResourceType
    {
        JSON,
        TXT
    }
#endregion

#region PrivateMethods
    static string GetExt(ResourceType t) {
        // Example: JSON becomes ".json".
        return "." + t.ToString().ToLower();
    }
#endregion

#region PublicMethods
    public static void Save(string fileName, ResourceType t, string contents) {
        fileName += GetExt(t);
        // FileMode.Create overwrites an existing file, and the folder must already exist.
        string dataPath = Application.dataPath + "/Resources/" + fileName;
        Debug.Log("Resources saving to: " + dataPath);
        using(FileStream fs = new FileStream(dataPath, FileMode.Create)) {
            using(StreamWriter writer = new StreamWriter(fs)) {
                writer.Write(contents);
                writer.Close();
            }
            fs.Close();
        }
    }

    public static TextAsset Load(string fileName) {
        // Returns null when no asset has that name.
        return Resources.Load<TextAsset>(fileName);
    }

    public static void Save(TLanguage fileName, ResourceType t, string contents) {
        // Example: TLanguage.EN with TXT is saved as UNIQUE_CHARS_EN.txt.
        ResourcesUtils.Save("UNIQUE_CHARS_" + fileName.ToString(), t, contents);
    }

    public static void Save(DBKey fileName, ResourceType t, string contents) {
        ResourcesUtils.Save(fileName.ToString(), t, contents);
    }

    public static TextAsset Load(DBKey fileName) {
        return Load(fileName.ToString());
    }

    public static void Unload(UnityEngine.Object obj) {
        Resources.UnloadAsset(obj);
    }
#endregion
}
