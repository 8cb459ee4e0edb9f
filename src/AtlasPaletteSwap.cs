using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Recolours sprites by palette. Row 0 of _palettes holds the original colours and each row above
/// it a palette, colour for colour: a pixel matching row 0's column x takes row n's column x, so
/// palette 0 leaves a sprite as it is. A whole atlas is recoloured once per palette, and its
/// sprites are cut from the recoloured copy.
/// </summary>
public class AtlasPaletteSwap : MonoBehaviour
{
    public Texture2D _palettes;

    List<Dictionary<int, Color>> _swaps;
    Dictionary<Texture2D, Dictionary<int, Texture2D>> _swappedAtlases;

    public void Init()
    {
        _swaps = new List<Dictionary<int, Color>>();
        _swappedAtlases = new Dictionary<Texture2D, Dictionary<int, Texture2D>>();
        for (int row = 0; row < _palettes.height; row++)
        {
            var swap = new Dictionary<int, Color>();
            for (int x = 0; x < _palettes.width; x++)
            {
                int key = ColorKey(_palettes.GetPixel(x, 0));
                if (!swap.ContainsKey(key))
                {
                    swap.Add(key, _palettes.GetPixel(x, row));
                }
            }
            _swaps.Add(swap);
        }
    }

    public Sprite GetSwappedSprite(int palette, Sprite sprite, FilterMode filterMode)
    {
        Texture2D atlas = GetSwappedAtlas(palette, sprite.texture);
        atlas.filterMode = filterMode;
        Vector2 pivot = new Vector2(sprite.pivot.x / sprite.rect.width, sprite.pivot.y / sprite.rect.height);
        Sprite swapped = Sprite.Create(atlas, sprite.rect, pivot, sprite.pixelsPerUnit);
        swapped.name = sprite.name;
        return swapped;
    }

    Texture2D GetSwappedAtlas(int palette, Texture2D source)
    {
        Dictionary<int, Texture2D> byPalette;
        if (!_swappedAtlases.TryGetValue(source, out byPalette))
        {
            byPalette = new Dictionary<int, Texture2D>();
            _swappedAtlases.Add(source, byPalette);
        }
        Texture2D atlas;
        if (byPalette.TryGetValue(palette, out atlas)) return atlas;

        Dictionary<int, Color> swap = _swaps[palette];
        Color[] pixels = source.GetPixels();
        for (int i = 0; i < pixels.Length; i++)
        {
            Color to;
            if (swap.TryGetValue(ColorKey(pixels[i]), out to))
            {
                // The pixel keeps its own alpha; only its colour is swapped.
                pixels[i] = new Color(to.r, to.g, to.b, pixels[i].a);
            }
        }
        atlas = new Texture2D(source.width, source.height);
        atlas.name = source.name + "_palette" + palette;
        atlas.wrapMode = TextureWrapMode.Clamp;
        atlas.SetPixels(pixels);
        atlas.Apply();
        byPalette.Add(palette, atlas);
        return atlas;
    }

    /// <summary>
    /// Colours are matched on their 8-bit red, green and blue.
    /// </summary>
    static int ColorKey(Color c)
    {
        return (Mathf.RoundToInt(c.r * 255) << 16) | (Mathf.RoundToInt(c.g * 255) << 8) | Mathf.RoundToInt(c.b * 255);
    }
}
