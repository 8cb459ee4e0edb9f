/*
 * Holds metadata for a language and one row of the translation sheet, with one column per
 * language. GetData picks the column for a TLanguage and passes it through
 * TranslationUtils.SubstituteForWeirdCharacters before returning it.
 */
using UnityEngine;
using MEC;
using Newtonsoft.Json;

public class LanguageInfo {
    public TLanguage _lang;
    public SystemLanguage _systemLang;
    public LangDensity _density;

    public LanguageInfo (TLanguage lang, SystemLanguage systemLang, LangDensity density) {
        _lang = lang;
        _systemLang = systemLang;
        _density = density;
    }
}

/// <summary>
/// The field names match the sheet's column headers.
/// </summary>
[System.Serializable]
public class TranslationDocRow {
    public string KEY;
    public string EN;
    public string ES;
    public string FR;
    public string RU;
    public string DE;
    public string NL;
    public string JA;
    public string ZH_HANS;  //Zhong
    public string ZH_HANT;  //Fon
    public string KO;

    /// <summary>
    /// A TLanguage that has no branch here leaves an empty string, which is still passed through
    /// the substitution.
    /// </summary>
    public string GetData(TLanguage lang) {
        string outpt = string.Empty;
        if (lang == TLanguage.EN) {
            outpt = EN;
        } else if (lang == TLanguage.ES) {
            outpt = ES;
        } else if (lang == TLanguage.FR) {
            outpt = FR;
        } else if (lang == TLanguage.RU) {
            outpt = RU;
        } else if (lang == TLanguage.DE) {
            outpt = DE;
        } else if (lang == TLanguage.NL) {
            outpt = NL;
        } else if (lang == TLanguage.JA) {
            outpt = JA;
        } else if (lang == TLanguage.ZH_HANS) {
            outpt = ZH_HANS;
        } else if (lang == TLanguage.ZH_HANT) {
            outpt = ZH_HANT;
        } else if (lang == TLanguage.KO) {
            outpt = KO;
        }

        return TranslationUtils.SubstituteForWeirdCharacters(outpt);
    }
}
