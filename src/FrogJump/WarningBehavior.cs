/*
 * Slides a warning panel in and out. Init records the panel's placed position as shown and parks
 * it 200 units to the right. Enter slides it in and starts two endless loops: a double-blink of
 * the goal text, and a pulse of the triangle with a vertical bob. Exit slides it back out. Every
 * tween and coroutine runs under one tag, so StopTweening at the start of Enter or Exit ends
 * whatever the previous call started. Init must run first.
 */
using System.Collections.Generic;
using DG.Tweening;
using MEC;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace FrogJump
{
    public class WarningBehavior : SingletonKTBehavior<WarningBehavior>
    {
        private float _hideX;
        private float _showX;
        public Color _altColor;

        private float _hideAmount = 200f;

        private RectTransform _rt;
        private Image _triangleSprite;
        private RectTransform _triangleRT;
        private string _tag;
        private TextMeshProUGUI _goalText;
        private float _startY;

        public void Init()
        {
            _goalText = transform.Find("WarningGoalText").GetComponent<TextMeshProUGUI>();
            _triangleSprite = transform.Find("Triangle").GetComponent<Image>();
            _triangleRT = _triangleSprite.GetComponent<RectTransform>();
            _tag = Routines.GetTag(this, "warningFJ");

            _rt = GetComponent<RectTransform>();
            _showX = _rt.anchoredPosition.x;
            _hideX = _showX + _hideAmount;
            _rt.anchoredPosition = new Vector2(_hideX, _rt.anchoredPosition.y);
            // Read after the move, but only x changed, so this is the placed y that TweenColor
            // bobs around.
            _startY = _rt.anchoredPosition.y;
        }

        public void Enter()
        {
            StopTweening();

            Timing.RunCoroutine(ShowGoalText(), _tag);
            Timing.RunCoroutine(TweenColor(), _tag);

            _rt.DOAnchorPosX(_showX, 1f)
                .SetEase(Ease.OutBack)
                .SetId(_tag);
        }

        public void Exit()
        {
            StopTweening();

            _rt.DOAnchorPosX(_hideX, 0.5f)
                .SetEase(Ease.InBack)
                .SetId(_tag);
        }

        private void StopTweening()
        {
            // Kills both endless loops and any slide still running.
            Routines.Kill(_tag);
        }

        /// <summary>
        /// Starts the colour tween and waits for its length, so WaitUntilDone callers resume only
        /// when the fade ends.
        /// </summary>
        IEnumerator<float> FadeText(Color c, float t)
        {
            _goalText.DOColor(c, t).SetId(_tag);
            yield return Timing.WaitForSeconds(t);
        }

        /// <summary>
        /// One cycle takes 2.75 seconds: fade to white, hold 0.75, go half, full, half and full in
        /// 0.25 steps, then hold 0.75.
        /// </summary>
        IEnumerator<float> ShowGoalText()
        {
            Color full = Color.white;
            Color empty = ColorUtils.SetAlpha(Color.white, 0.5f);

            while(true)
            {
                yield return Timing.WaitUntilDone(FadeText(full, 0.25f), _tag);
                yield return Timing.WaitForSeconds(0.75f);
                yield return Timing.WaitUntilDone(FadeText(empty, 0.25f), _tag);
                yield return Timing.WaitUntilDone(FadeText(full, 0.25f), _tag);
                yield return Timing.WaitUntilDone(FadeText(empty, 0.25f), _tag);
                yield return Timing.WaitUntilDone(FadeText(full, 0.25f), _tag);

                yield return Timing.WaitForSeconds(0.75f);
            }
        }

        IEnumerator<float> TweenColor()
        {
            // Only the colour is reset on each Enter; scale and height tween on from wherever a
            // killed cycle left them.
            _triangleSprite.color = Color.white;

            float time = 1f;
            float offset = 5f;

            // Two-second cycle: toward _altColor, scale 1.05 and 5 units up, then back toward
            // white, scale 0.95 and 5 units below the start.
            while(true)
            {
                _triangleSprite.DOColor(_altColor, time)
                    .SetId(_tag);

                _triangleRT.DOScale(1.05f, time)
                    .SetEase(Ease.InOutCubic)
                    .SetId(_tag);

                _rt.DOAnchorPosY(_startY + offset, time)
                    .SetEase(Ease.InOutSine)
                    .SetId(_tag);

                yield return Timing.WaitForSeconds(time);

                 _triangleSprite.DOColor(Color.white, time)
                    .SetId(_tag);

                _triangleRT.DOScale(0.95f, time)
                    .SetEase(Ease.InOutCubic)
                    .SetId(_tag);

                 _rt.DOAnchorPosY(_startY - offset, time)
                    .SetEase(Ease.InOutSine)
                    .SetId(_tag);

                yield return Timing.WaitForSeconds(time);
            }
        }
    }
}
