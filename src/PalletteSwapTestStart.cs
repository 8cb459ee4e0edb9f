/*
 * At start, replaces this object's sprite with the version recolored to palette _paletteToUse,
 * using point filtering. The swapper must be initialized before it swaps.
 */
using UnityEngine;

public class PalletteSwapTestStart : KTBehavior {

    public int _paletteToUse = 1;

	void Start () {
        AtlasPaletteSwap aps = GetComponent<AtlasPaletteSwap>();
        aps.Init();
        SpriteRenderer sr = GetComponent<SpriteRenderer>();
        Sprite swapSprite = aps.GetSwappedSprite(_paletteToUse,sr.sprite, FilterMode.Point);
        sr.sprite = swapSprite;
    }
}
