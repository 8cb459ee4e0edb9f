using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using MEC;
using Newtonsoft.Json;
using System.Linq;

// References:
// Unity 2018 Localization class overview:
// https://blogs.unity3d.com/2018/06/22/unity-2018-1-supports-localization/

public class Translation : SingletonMonoBehavior<Translation>
{
    public TLanguage _currentLanguage;
    Dictionary<string, string> _loadedLanguage;
    SetupTask _thisTask;
    private UnityEngine.Events.UnityAction<string> _burnCallback;
    private GSFULoader_Params _parms;
    private string _tag;
    private bool _debug;
    
    // In st01_first_load, we *can* check language, but it requires certain mono behaviors to be alive 
    // and certain things to have been loaded. We'd need a 4th step there just for that, and would have to potentially unload dependencies
    // for Instantiating stuff interim-ly. So instead, we check in Intro. The object is cached in the first scene, so the item
    // here can be safely accessed from the intro scene. At that point, we know we need to change the language, based on us checking
    // Application.systemLanguage, AND that we haven't done that yet, AND that it's a valid language that we support.
    [HideInInspector] public TLanguage _forcedLanguageAtStartup;

    private string _noKeyError = "NO KEY: ";

    /// <summary>
    /// Only languages listed here are supported. Detection, fetching and fallback all go through
    /// this array, and lookups take the first match.
    /// </summary>
    private LanguageInfo[] _validLanguages = new LanguageInfo[4]
    {
        /// EN = English
        new LanguageInfo(TLanguage.EN, SystemLanguage.English, LangDensity.MED),

        /// JA = Japanese
        new LanguageInfo(TLanguage.JA, SystemLanguage.Japanese, LangDensity.HIGH),
        
        /// ZH_HANS = Chinese (Simplified)
        new LanguageInfo(TLanguage.ZH_HANS, SystemLanguage.ChineseSimplified, LangDensity.HIGH),

        /// ZH_HANT = Chinese (Traditional)
        new LanguageInfo(TLanguage.ZH_HANT, SystemLanguage.ChineseTraditional, LangDensity.HIGH),
    };

    public LanguageInfo[] _unusedLanguages = new LanguageInfo[0];


    void Log(object msg)
    {
        if (!_debug) { return; }
        print("TRANSLATION: " + msg);
    }

    public List<string> FindKeysStartingWith(string prefix)
    {
        List<string> keys = new List<string>();
        foreach(var kvp in _loadedLanguage)
        {
            if(kvp.Key.StartsWith(prefix))
            {
                keys.Add(kvp.Key);
            }
        }
        return keys;
    }

    void LogWarning(object msg)
    {
        if (!_debug) { return; }
        print("TRANSLATION: " + msg);
    }

    /// <summary>
    /// Returns null when the language is not listed, so callers must check before using the result.
    /// </summary>
    LanguageInfo FindLanguageInfo(TLanguage lang)
    {
        foreach (LanguageInfo l in _validLanguages)
        {
            if (l._lang == lang)
            {
                return l;
            }
        } return null;
    }

    LanguageInfo FindLanguageInfo(SystemLanguage systemLang)
    {
        foreach (LanguageInfo l in _validLanguages)
        {
            if (l._systemLang == systemLang)
            {
                return l;
            }
        } return null;
    }

    /// <summary>
    /// Assumes _currentLanguage is listed in _validLanguages. Otherwise the lookup returns null.
    /// </summary>
    public LangDensity GetCurrentDensity()
    {
        return FindLanguageInfo(_currentLanguage)._density;
    }

    public bool IsSupported(TLanguage lang)
    {
        return FindLanguageInfo(lang) != null;
    }

    /// <summary>
    /// Any unlisted language, NONE included, falls back to EN.
    /// </summary>
    public TLanguage RevertToSupportedLanguage(TLanguage lang)
    {
        var l = FindLanguageInfo(lang);
        if (l == null) return TLanguage.EN;
        else return l._lang;
    }

    // This is used for testing.
    public void NextLanguage()
    {
        TLanguage current = _currentLanguage;
        TLanguage next = _currentLanguage;

        var lngs = EnumUtils.GetValues<TLanguage>().ToArray();
        int foundIndex = 0;
        for (int i = 0; i < lngs.Length; i++)
        {
            if (lngs[i] == current)
            {
                foundIndex = i;
                break;
            }
        }

        // Steps forward in enum order and wraps to the start. It skips NONE, unsupported languages
        // and the current one, so it needs at least one other supported language.
        while (next == TLanguage.NONE || !IsSupported(next) || next == current)
        {
            foundIndex++;            
            if (foundIndex >= lngs.Length) foundIndex = 0;
            next = lngs[foundIndex];
        }
        print("CHANGING LANGUAGE TO: " + next);
        ChangeLanguage(next);
    }

    // This method checks the given Application.systemLanguage, and if it's one of our supported languages,
    // it returns true, otherwise it returns false.
    public bool CanAssumeUserLanguage()
    {
        foreach (LanguageInfo l in _validLanguages)
        {
            if (l._systemLang == Application.systemLanguage)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// parms holds [0] the fetch flag, [1] the debug flag and [2] the SetupTask. With null it runs
    /// without fetching or debug logging.
    /// </summary>
    public void Init(List<object> parms)
    {
        // At this point _currentLanguage still holds the inspector value, so it is recorded before
        // being overwritten below.
        _forcedLanguageAtStartup = _currentLanguage;
        _tag = StringUtils.MakeTag("translation");

        if (parms == null)
        {
            parms = new List<object>();
            parms.Add(false); // string burnData;
            parms.Add(false); // _debug
            parms.Add(new SetupTask(null, null, "FakeTranslationStartup")); // thisTask
        }

        var fetch = (bool)parms[0];
        _debug = (bool)parms[1];
        _thisTask = (SetupTask) parms[2];
        TLanguage lang = DB.GetPref<TLanguage>(DBKey.CURRENT_LANGUAGE, TLanguage.NONE);
        SystemLanguage systemLanguage = Application.systemLanguage;

        // No saved choice, so use the device language if it is supported, otherwise EN.
        if (lang == TLanguage.NONE)
        {
            LanguageInfo l = FindLanguageInfo(systemLanguage);
            lang = RevertToSupportedLanguage(l != null ? l._lang : TLanguage.NONE);
            Log("TRANSLATION: Found no start language. System language was: " + Application.systemLanguage + ", so converted to " + lang);
        }

        // An inspector value other than NONE overrides both the saved language and the device
        // language.
        if (_currentLanguage != TLanguage.NONE)
        {
            lang = _currentLanguage;
            Log("TRANSLATION: Forced language " + lang + ". Forced because _currentLanguage not set to none in the inspector.");
        }

        // The chosen language is saved, so later launches skip detection.
        DB.SetPref<TLanguage>(DBKey.CURRENT_LANGUAGE, lang);
        _currentLanguage = lang;

        // Both paths must end in Finish, or the setup task never completes. Fetch calls Finish
        // itself when it is done.
        if (fetch)
        {
            Timing.RunCoroutine(Fetch(), _tag);
        }
        else
        {
            ChangeLanguage(_currentLanguage);
            Finish();
        }
    }

    /// <summary>
    /// Downloads every sheet and builds one table per language. It writes the translations JSON and
    /// per-language character lists, then applies the current language.
    /// </summary>
    IEnumerator<float> Fetch()
    {
        var loader = gameObject.AddComponent<GSFULoader>();
        _parms = new GSFULoader_Params();
        _parms.spreadsheetId = "YOUR_SPREADSHEET_ID";
        float f = Timing.WaitUntilDone(loader.Load(_parms), Segment.Update, _tag);
        yield return f;

        List<string> sheets = loader._receivedData;
        List<string> sheetNames = loader._sheetNames;
        Destroy(loader);
  
        string translationReport = "TRANSLATION REPORT:\n\n";
        translationReport += "ROW INFO:";
        var convertDict = new Dictionary<TLanguage, LanguageDataDictionary>();
        int count = 0;
        for(int i = 0; i < _validLanguages.Length; i++)
        {
            var lang = _validLanguages[i];
            convertDict.Add(lang._lang, new LanguageDataDictionary(lang._lang));
        }

        for(int i = 0; i < sheets.Count; i++)
        {
            var sheet = sheets[i];
            List<TranslationDocRow> rows = JsonConvert.DeserializeObject<List<TranslationDocRow>>(sheet);
            count += rows.Count;
            translationReport += "\nSheet " + sheetNames[i] + " had " + rows.Count + " rows.";

            // Starts at 1, so the first row of every sheet is never read.
            for (int j = 1; j < rows.Count; j++)
            {
                var row = rows[j];
                // Note: We want to not skip empty rows, 
                // because then the JSON ends up not aligned with the spreadsheet to help parsing later on,
                // so we are adding empty entries to the spreadsheet dicts, intentionally,
                // to define that entity as a blank.

                // Only skipping blank keys, as that indicates a structural error.
                if (string.IsNullOrEmpty(row.KEY)) continue;

                var enDict = convertDict[TLanguage.EN]._data;
                // Every key is added to all languages together, so the EN table doubles as the set
                // of keys seen so far. The first occurrence of a key wins.
                if(enDict.ContainsKey(row.KEY))
                {
                    // The spreadsheet should be checking this, but just in case. We only warn that dup'd keys are skipped, 
                    // and do not throw an exception or exit the script.
                    LogWarning("Translation had a duplicate key named: " + row.KEY + " in sheet " + sheetNames[i]);
                    continue;
                }

                // Every language gets every key, even when its text is empty, so all tables share
                // one key set.
                for (int k = 0; k < _validLanguages.Length; k++)
                {
                    var data = row.GetData(_validLanguages[k]._lang);
                    convertDict[_validLanguages[k]._lang]._data.Add(row.KEY, data);
                }
            }
        } 

        translationReport += "TOTAL: " + count + " rows.";

        // https://forum.unity.com/threads/json-text-file-as-a-resource-when-building-and-deploying-to-mac-app-store.328765/
        var dict = JsonConvert.SerializeObject(convertDict);
        // Must be saved before ChangeLanguage below, which reads this file back.
        ResourcesUtils.Save(DBKey.R_TRANSLATIONS, ResourcesUtils.ResourceType.JSON, dict);

        translationReport += "\n\n";
        translationReport += "CHARACTER INFO:\n";
        // Save a character list, used for TMPro to cache specific fonts from the main font file
        var uniqueChars = new Dictionary<TLanguage, string>();
        var allChineseString = string.Empty;
        foreach (var kvp in convertDict)
        {
            string chars = TranslationUtils.GetAllUniqueCharacters(kvp.Value);

            // We need to sort the characters by acsending scalar values, 
            // because TMPro in Unity2018 only works with UTF-8 code points, not extended planes (UTF-16).
            // https://forum.unity.com/threads/textmeshpro-and-chinese-characters.697117/
            chars = new string(chars.OrderBy(c => c).ToArray());

            if (kvp.Key == TLanguage.ZH_HANS || kvp.Key == TLanguage.ZH_HANT)
            {
                allChineseString += chars;
            }

            // Saved as UNIQUE_CHARS_<language>.txt, e.g. UNIQUE_CHARS_JA.txt.
            ResourcesUtils.Save(kvp.Key, ResourcesUtils.ResourceType.TXT, chars);
            uniqueChars.Add(kvp.Key, chars);
            translationReport += "\n" + kvp.Key + " had (" + chars.Length + ") chars: " + chars;
        }

        // The two Chinese lists overlap, so the combined string is deduplicated after sorting,
        // e.g. "ab" + "bc" gives "abc".
        allChineseString = new string(allChineseString.OrderBy(c => c).Distinct().ToArray());
        ResourcesUtils.Save("UNIQUE_CHARS_ZH_ALL", ResourcesUtils.ResourceType.TXT, allChineseString);

        translationReport += "\nCHINESE: Also made a combined list of all chinese characters, which was " + allChineseString.Length + " characters long.";
        ChangeLanguage(_currentLanguage);

        LogWarning(translationReport);
        Finish();
    }

    void Finish()
    {
        if (App.instance != null)
        {
            App.instance.TaskComplete(_thisTask);
        }
        else
        {
            LogWarning("No app object, cannot TaskComplete for Translation");
        }
    }
        
    /// <summary>
    /// Reloads the whole translations resource on every call and keeps one language's table. An
    /// unknown language falls back to EN, so the resource must contain EN.
    /// </summary>
    public void ChangeLanguage(TLanguage tl)
    {
        // https://forum.unity.com/threads/json-text-file-as-a-resource-when-building-and-deploying-to-mac-app-store.328765/
        TextAsset asset = ResourcesUtils.Load(DBKey.R_TRANSLATIONS.ToString());
        string txt = asset.text;
        ResourcesUtils.Unload(asset);

        Dictionary<TLanguage, LanguageDataDictionary> possibleLanguages = JsonConvert.DeserializeObject<Dictionary<TLanguage, LanguageDataDictionary>>(txt);

        LanguageDataDictionary convert;
        if (possibleLanguages.ContainsKey(tl)){
            _currentLanguage = tl;
            convert = possibleLanguages[tl];
        } else {
            _currentLanguage = TLanguage.EN;
            convert = possibleLanguages[TLanguage.EN];
            LogWarning("Could not find data for language " + tl + ". Defaulting to english.");
        }

        // Saves the language actually applied, which is EN after a fallback.
        DB.SetPref<TLanguage>(DBKey.CURRENT_LANGUAGE, _currentLanguage);
        _loadedLanguage = convert._data;

        // FindObjectsOfType returns only active objects, so inactive KTLocalize components keep
        // their old text here.
        var allKTLocalizes = FindObjectsOfType<KTLocalize>();
        foreach (var kt in allKTLocalizes)
        {
            string newText = Get(kt._translationKey);
            kt.UpdateText(newText, false);
        }

        if (_debug)
        {
            int entries = 0;
            int words = 0;
            int emptyEntries = 0;
            foreach (var kvp in _loadedLanguage)
            {
                entries++;
                // Rough count that splits on single spaces, so an empty value still counts as one
                // word.
                words += kvp.Value.Split(' ').Length;

                if (string.IsNullOrEmpty(kvp.Value))
                {
                    emptyEntries++;
                }
            }
            // E.g. 3 empty out of 40 entries gives 7.5, which Mathf.Round makes 8.
            float f = Mathf.Round(((float)emptyEntries) / ((float)entries) * 100f);
            Log("Language: " + tl + "\nEntries: " + entries + "\nWord count: ~" + words + "\nCompleteness: " + emptyEntries + " empty.\n" + f + "% incomplete.");
        }
    }
    
    /// <summary>
    /// A missing key returns "NO KEY: " plus the key, so the gap shows on screen. Before any
    /// language has loaded, it returns an empty string.
    /// </summary>
    public string Get(string key)
    {
        string v = _noKeyError + key;

        // Some users are getting an error here when playing multiplayer... this 
        // isn't found reliably in error reports, so just debug log it for now. Seems to happen for no reason at gd.FetchCloudSave.
        if(_loadedLanguage == null)
        {
            Debug.LogError("Could not get string: " + key + "because loaded language was null. Probably a bug.");
            return string.Empty;
        }

        if (_loadedLanguage.ContainsKey(key))
        {
            v = _loadedLanguage[key];
            return v;
        }
        return v;        
    }

    /// <summary>
    /// Unlike Get, this assumes a language has already been loaded.
    /// </summary>
    public bool Has(string key)
    {
        return _loadedLanguage.ContainsKey(key);
    }
}
