/*
 * Holds one language's key-to-text table, created empty and tagged with its language; Translation
 * serializes these per language.
 */
using System.Collections.Generic;
using UnityEngine;

public class LanguageDataDictionary
{
    public Dictionary<string, string> _data;
    public TLanguage _language;

    public LanguageDataDictionary(TLanguage t)
    {
        _language = t;
        _data = new Dictionary<string, string>();
    }
}
