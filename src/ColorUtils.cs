/*
 * Extension and helper methods that return modified or random Colors; since Color is a struct, the
 * caller's color is not changed in place.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public static class ColorUtils {
    public static Color Clarify(this Color c) {
        c.a = 0;
        return c;
    }

    public static Color SetAlpha(this Color c, float newAlpha) {
        c.a = newAlpha;
        return c;
    }

    /// <summary>
    /// Each channel moves by a random offset in [-aberration/2, aberration/2], alpha only when
    /// asked: for aberration 0.2 and r 0.5, r lands between 0.4 and 0.6, and nothing clamps the
    /// result to 0..1.
    /// </summary>
    public static Color Mutate(this Color c, float aberration, bool alpha = false) {
        float halfAb = aberration / 2f;
        return new Color(
            c.r + (halfAb - (UnityEngine.Random.value * aberration)),
            c.g + (halfAb - (UnityEngine.Random.value * aberration)),
            c.b + (halfAb - (UnityEngine.Random.value * aberration)),
            alpha ? c.a + (halfAb - (UnityEngine.Random.value * aberration)) : c.a
        );
    }

    public static Color Random(float lowest = 0f, float highest = 1f) {
        return new Color(
            UnityEngine.Random.Range(lowest, highest),
            UnityEngine.Random.Range(lowest, highest),
            UnityEngine.Random.Range(lowest, highest),
            1f
            );
    }

    // Thanks https://forum.unity.com/threads/convert-html-colour-string-to-colour-color.36287/#post-680874
    public static Color HexToRGB(string hex)
    {   
        // On a parse failure it logs a warning and returns cyan rather than throwing.
        Color outColor = Color.cyan;
        if (ColorUtility.TryParseHtmlString(hex, out outColor))
        {
            return outColor;
        }

        Debug.LogWarning("HexToRGB: Coudln't parse " + hex);
        return Color.cyan;
    }
}
