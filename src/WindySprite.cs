/*
 * Picks a sprite from an ordered array according to a wind value, changing it at most once per
 * 0.125 seconds. Init must run first and starts on the middle sprite.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class WindySprite : MonoBehaviour
{
    public Sprite[] _windSprites;
    SpriteRenderer _ren;
    int _middleNdx;
    bool _canUpdate;
    bool _isFlipped;

    public void Init(bool isFlipped)
    {
        _isFlipped = isFlipped;
        _ren = GetComponent<SpriteRenderer>();
        _middleNdx = Mathf.RoundToInt(Mathf.Lerp(0, _windSprites.Length - 1, 0.5f));
        _ren.sprite = _windSprites[_middleNdx];
        _canUpdate = true;
    }

    public void UpdateForWind(float wind)
    {
        if (!_canUpdate) return;
        _canUpdate = false;
        StartCoroutine("WaitForUpdate");

        // Maps wind from -1..1 to 0..1 and then to an index; with 5 sprites, wind 0.5 gives 0.75
        // and index 3.
        float scaled = (wind + 1f) / 2f;
        int ndx = Mathf.RoundToInt(Mathf.Lerp(0, _windSprites.Length - 1, scaled));

        // About 5% of updates try a one-step nudge in the wind's direction, half of them by zero,
        // clamped to the array.
        if (Random.value < 0.05f)
        {
            int big = Random.value > 0.5f ? 1 : 0;
            big *= wind < 0 ? -1 : 1;
            ndx = Mathf.Clamp(ndx + big, 0, _windSprites.Length - 1);
        }
        if (_isFlipped)
        {
            // Mirrors the index so a flipped sprite leans the opposite way.
            ndx = (_windSprites.Length - 1) - ndx;
        }
        _ren.sprite = _windSprites[ndx];
    }

    public IEnumerator WaitForUpdate()
    {
        yield return new WaitForSeconds(0.125f);
        _canUpdate = true;
    }

}
