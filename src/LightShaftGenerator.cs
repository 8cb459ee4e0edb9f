/*
 * Spawns decorative light-shaft sprites as children of this object at random intervals, then
 * fades, drifts and destroys each one with DOTween. Start begins a looping MEC coroutine under a
 * tag from Routines.GetTag. The coroutine waits a random time from _timeRange, then calls
 * MakeShaft. MakeShaft picks a sprite, tint, alpha, life and horizontal offset, and gives every
 * tween that same tag as its id.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using MEC;

public class LightShaftGenerator : KTBehavior {
    private string _tag;
    private float _xRange = 0.45f;
    private MinMax _timeRange = new MinMax(2.0f, 4.0f);
    private MinMax _lifeRange = new MinMax(6.0f, 10.0f);
    private MinMax _alphRange = new MinMax(0.2f, 0.6f);
    public GameObject _shaftPrefab;
    public Sprite[] _shaftSprites;
    public Color _colorA;
    public Color _colorB;

    public LightShaftGenerator() {
    }

    public void Start() {
        this._tag = Routines.GetTag(this, "lishge");
        Timing.RunCoroutine(MakeShafts(), _tag);
    }

    void MakeShaft() {
        var life = _lifeRange.GetRandom();
        var alph = _alphRange.GetRandom();

        float xPos = _xRange * Random.value * MathUtils.RandDirection();

        // The tint is a random blend between the two inspector colors, and its alpha comes from
        // _alphRange; c is the peak color the shaft fades to.
        Color c = Color.Lerp(_colorA, _colorB, Random.value);
        c.a = alph;
        Color end = c;

        // end is the same tint fully transparent, so the sprite starts invisible, fades in to c,
        // and later fades back out to end.
        end.a = 0f;

        var sprite = _shaftSprites[Random.Range(0, _shaftSprites.Length)];
        var startPos = new Vector3(xPos, 0f, 0f);
        var endPos = startPos + new Vector3(0.1f * MathUtils.RandDirection() * Random.value, 0f, 0f);
        var ren = Instantiate(_shaftPrefab, transform.position, transform.rotation).GetComponent<SpriteRenderer>();
        ren.transform.SetParent(transform);
        ren.transform.localScale = Vector3.one;
        ren.sprite = sprite;
        ren.flipX = Random.value > 0.5f;
        ren.color = end;
        ren.transform.localPosition = startPos;
        // The drift lasts between half and all of the life, so it may finish before the fade-out
        // starts.
        ren.transform
            .DOLocalMove(endPos, Random.Range(life * 0.5f, life), false)
            .SetEase(Ease.InOutCubic)
            .SetId(_tag);

        // The fades split the life into quarters: fade in over the first quarter, fade out over
        // the last quarter. For life 8 the shaft fades in over 0–2 s, holds, fades out over 6–8 s,
        // and is destroyed when that last tween completes.
        ren.DOColor(c, life * 0.25f)
            .SetEase(Ease.InCubic)
            .SetId(_tag);

        ren.DOColor(end, life * 0.25f)
            .SetEase(Ease.OutCubic)
            .SetDelay(life * 0.75f)
            .SetId(_tag)
            .OnComplete(() => { Destroy(ren.gameObject); });
    }

    /// <summary>
    /// Loops until the tagged coroutine is killed; it waits before each spawn, so no shaft appears
    /// at the moment Start runs.
    /// </summary>
    IEnumerator<float> MakeShafts() {
        while(true) {
            yield return Timing.WaitForSeconds(_timeRange.GetRandom());
            MakeShaft();
        }
    }
}
