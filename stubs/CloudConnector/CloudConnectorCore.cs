// Stand-in for the Google Sheets connector (CloudConnectorCore): serves each sheet of a spreadsheet as one JSON text read from a local folder.
using System.Collections.Generic;
using System.IO;
using System.Linq;
using MEC;
using UnityEngine;
using UnityEngine.Events;

public static class CloudConnectorCore
{
    public enum QueryType { getAllTables }

    // Answers a query: its type, the sheet names and the matching JSON texts.
    public static UnityEvent<QueryType, List<string>, List<string>> processedResponseCallback = new UnityEvent<QueryType, List<string>, List<string>>();

    // The folder holding the sheets, one <SheetName>.json each (or a subfolder named after the spreadsheet id).
    // Defaults to the SHEETS_DIR environment variable, else Assets/Resources/Sheets.
    public static string SheetsFolder = DefaultFolder();

    static string spreadsheetId = "";

    static string DefaultFolder()
    {
        var env = System.Environment.GetEnvironmentVariable("SHEETS_DIR");
        return string.IsNullOrEmpty(env) ? Path.Combine(Application.dataPath, "Resources", "Sheets") : env;
    }

    public static void SetUp(string spreadsheetId)
    {
        CloudConnectorCore.spreadsheetId = spreadsheetId ?? "";
    }

    // Reads every sheet and answers processedResponseCallback on the next frame, as the web service answers later.
    public static void GetAllTables(bool runtime)
    {
        var names = new List<string>();
        var texts = new List<string>();
        string folder = SheetsFolder;
        if (!string.IsNullOrEmpty(spreadsheetId) && Directory.Exists(Path.Combine(folder, spreadsheetId)))
            folder = Path.Combine(folder, spreadsheetId);
        if (Directory.Exists(folder))
        {
            foreach (var file in Directory.GetFiles(folder, "*.json").OrderBy(f => f, System.StringComparer.Ordinal))
            {
                names.Add(Path.GetFileNameWithoutExtension(file));
                texts.Add(File.ReadAllText(file));
            }
        }
        else Debug.LogWarning("CloudConnectorCore: no sheets folder at " + folder);
        Timing.RunCoroutine(Answer(QueryType.getAllTables, names, texts));
    }

    static IEnumerator<float> Answer(QueryType query, List<string> names, List<string> texts)
    {
        yield return Timing.WaitForOneFrame;
        processedResponseCallback.Invoke(query, names, texts);
    }

    internal static void Reset()
    {
        processedResponseCallback = new UnityEvent<QueryType, List<string>, List<string>>();
        spreadsheetId = "";
        SheetsFolder = DefaultFolder();
    }
}
