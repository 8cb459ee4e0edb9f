/*
 * Loops an idle animation on a sprite, starting after a random delay of up to two seconds so that
 * icons fall out of sync. Each cycle fades the color to _altColor over two seconds, then starts
 * fading it back. Icons marked _isGood also swing between +15 and −15 degrees and scale between
 * 1.05 and 0.95. A cycle lasts three seconds, so the two-second return tweens overlap the start of
 * the next cycle.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using MEC;

namespace FrogJump
{
    public class FadeIcon : KTBehavior
    {
        Color _startColor;
        public Color _altColor;

        SpriteRenderer _renderer;

        public bool _isGood;

        string _tag;

        public void Init()
        {
            _renderer = GetComponent<SpriteRenderer>();
            // The start color is captured here so the loop can fade back to the original.
            _startColor = _renderer.color;
            _tag = Routines.GetTag(this, "fadeIcon");

            Timing.RunCoroutine(Fade(), _tag);
        }

        IEnumerator<float> Fade()
        {
            float time = 2;
            yield return Timing.WaitForSeconds(Random.value * time);

            float ang = 15;
            while (true)
            {
                if (_isGood)
                {
                    transform.DOScale(1.05f, time).SetEase(Ease.InOutCubic).SetId(_tag);
                    transform.DORotate(new Vector3(0, 0, ang), time).SetEase(Ease.InOutCubic).SetId(_tag);
                }
                _renderer.DOColor(_altColor, time);
                yield return Timing.WaitForSeconds(time);
                _renderer.DOColor(_startColor, time);
                if (_isGood)
                {
                    transform.DORotate(new Vector3(0, 0, -ang), time).SetEase(Ease.InOutCubic).SetId(_tag);
                    transform.DOScale(0.95f, time).SetEase(Ease.InOutCubic).SetId(_tag);
                }
                // Waiting only one second here means the next cycle begins while the return tweens
                // are still halfway through.
                yield return Timing.WaitForSeconds(1);
            }
        }
    }
}
