using System;
using UnityEngine;
using TMPro;

[Serializable]
public class KTFontSetting {
    public string _name;
    public TLanguage[] _languages;
    public TMP_FontAsset _sdfFont;

    /// <summary>
    /// Exact enum match against any listed language.
    /// </summary>
    public bool CanUseLanguage(TLanguage desired) {
        foreach (var lang in _languages) {
            if (lang == desired) {
                return true;
            }
        }
        return false;
    }
}

///A set of Overriden Font Settings for Languages that need it.
public class FontSettings : SingletonMonoBehavior <FontSettings> {
    public bool _debug = false;
    public KTFontSetting[] _settings;
    public KTFontSetting _backup;

    void Log (object msg) {
        if (!_debug) {
            return;
        }
    }

    /////////////////////////
    /// PUBLIC INTERFACE ////
    /////////////////////////
    private KTFontSetting FindSettingNameContaining(string searchTerm, TLanguage desired) {
        for (int i = 0; i < _settings.Length; i++) {
            if (_settings[i]._name.Contains(searchTerm) && _settings[i].CanUseLanguage(desired)) {
                return _settings[i];
            }
        }
        return null;
    }


    ///This awefully long winded function looks for custom Font Setting based on emacro, and a fallback "default:"
    ///But, the setting must support the Current Language supplied. 
    public KTFontSetting GetSetting(string searchTerm = "default", string goName = "unknown") {

        // Falls back to a scene search while the singleton instance is unset.
        var trans = SingletonMonoBehavior<Translation>.instance;
        if (trans == null) {
            trans = GameObject.FindObjectOfType<Translation>();
        }
        var lang = trans._currentLanguage;

        var found = _backup;

        found = FindSettingNameContaining(searchTerm, lang);
        
        if (found == null) {
            //Backup plan. Attempt to find a default entry for this language before backing all the way out.
            found = FindSettingNameContaining("default", lang);
            if (found != null) {
                Log("Selected font " + found._name + " while looking for " + searchTerm + " for go " + goName);
            }
        }

        //Unable to find any font setting for this or default, give the stock backup mesh font.
        if (found == null) {
            Log("Could not find language matching " + searchTerm + ", or a default for language " + lang + ". Returning backup lang for obj " + goName);
            found = _backup;
        }

        return found;
    }
}
