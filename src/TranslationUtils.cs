using System.Collections.Generic;
using System.Text;

public static class TranslationUtils
{
    /// <summary>
    /// Typographic characters from the sheets that the game fonts may not have, and the plain
    /// ones shown instead.
    /// </summary>
    static readonly string[,] SUBSTITUTES = {
        { "\u2018", "'" }, { "\u2019", "'" },
        { "\u201C", "\"" }, { "\u201D", "\"" },
        { "\u2026", "..." },
    };

    public static string SubstituteForWeirdCharacters(string text)
    {
        if (string.IsNullOrEmpty(text))
        {
            return text;
        }
        for (int i = 0; i < SUBSTITUTES.GetLength(0); i++)
        {
            text = text.Replace(SUBSTITUTES[i, 0], SUBSTITUTES[i, 1]);
        }
        return text;
    }

    /// <summary>
    /// Every character used in the language's texts, each once, in order of first use.
    /// </summary>
    public static string GetAllUniqueCharacters(LanguageDataDictionary language)
    {
        var seen = new HashSet<char>();
        var chars = new StringBuilder();
        foreach (string text in language._data.Values)
        {
            if (text == null) continue;
            foreach (char c in text)
            {
                if (seen.Add(c))
                {
                    chars.Append(c);
                }
            }
        }
        return chars.ToString();
    }
}
