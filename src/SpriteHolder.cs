/*
 * Finds sprites in an inspector-assigned array by exact name or by case-insensitive regular
 * expression, and can turn a named sprite into a texture through PixelUtils.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Linq;
using System.Text.RegularExpressions;

public class SpriteHolder : MonoBehaviour
{
    public Sprite[] _allSprites;

    public Sprite[] GetSpritesWithPattern(string pattern)
    {
        List<Sprite> spites = new List<Sprite>();
        foreach (Sprite sprite in _allSprites)
        {
            if (Regex.IsMatch(sprite.name, pattern, RegexOptions.IgnoreCase))
            {
                spites.Add(sprite);
            }
        }
        return spites.ToArray();
    }

    public Sprite[] GetSpritesWithPatterns(string[] patterns)
    {
        Sprite[] allSprites = new Sprite[0];
        // Matches are appended in pattern order, so a sprite matching two patterns appears twice;
        // an empty pattern array yields an empty array.
        foreach (string p in patterns)
        {
            Sprite[] spritesForP = GetSpritesWithPattern(p);
            allSprites = allSprites.Concat(spritesForP).ToArray();
        }
        return allSprites;
    }

    public Sprite GetSprite(string name)
    {
        // The match is exact and case-sensitive; the first hit wins, otherwise a message is logged
        // and null returned.
        for (int i = 0; i < _allSprites.Length; i++)
        {
            if (_allSprites[i].name == name)
            {
                return _allSprites[i];
            }
        }
        print("No sprite named " + name + " in holder.");
        return null;
    }

    public Texture2D GetSpriteAsTexture2D(string name)
    {
        Sprite sprite = GetSprite(name);
        if (sprite == null) return null;
        return PixelUtils.Tex2DFromSprite(sprite);
    }
}
