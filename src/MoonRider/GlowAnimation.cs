/*
 * Animates a looping sprite's alpha and scale from curves evaluated at the loop's progress, easing
 * toward those targets each frame. Init records the starting scale before base initialization and
 * applies the zero-progress state. It then runs OnEveryFrame through a MEC update coroutine under
 * the base class's tag.
 */
using UnityEngine;
using MEC;

namespace MoonRider
{
    public class GlowAnimation : LoopingSprite
    {
        public AnimationCurve _fadeCurve;
        public AnimationCurve _scaleCurve;
        public float _scaleIncrease = 1f;
        public float _lerpAmount = .1f;
        public float _startAlpha = .5f;
        Vector3 _startScale;

        void UpdateForPosition(float position)
        {
            Color startColor = _renderer.color;
            // Position is multiplied by _startAlpha before the lookup, so with .5 only the first
            // half of the fade curve is sampled.
            float alpha = _fadeCurve.Evaluate(position * _startAlpha);
            startColor = startColor.SetAlpha(alpha);
            // The scale curve's output times _scaleIncrease is added to every axis of the original
            // scale.
            Vector3 scaleColor = Vector3.one * _scaleCurve.Evaluate(position) * _scaleIncrease;
            scaleColor += _startScale;
            // Each frame moves a _lerpAmount fraction of the remaining gap, 10% at the default .1,
            // so changes are smoothed rather than instant.
            _renderer.color = Color.Lerp(_renderer.color, startColor, _lerpAmount);
            transform.localScale = Vector3.Lerp(transform.localScale, scaleColor, _lerpAmount);
        }

        public override void Init()
        {
            _startScale = transform.localScale;
            base.Init();
            UpdateForPosition(0f);

            Timing.RunCoroutine(TimeUtils.DoUpdate(OnEveryFrame, this), _tag);
        }
        
        public void OnEveryFrame()
        {
            UpdateForPosition(GetPercentFinished());
        }
    }
}
