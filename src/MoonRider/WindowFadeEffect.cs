/*
 * Fades a canvas group from the alpha it had at Init toward _finishAlpha as the effect progresses.
 * For example, starting at 1 with a finish of 0.2, progress 0.5 gives 0.6.
 */
using UnityEngine;

namespace MoonRider
{
    public class WindowFadeEffect : FantasyEffect
    {
        private CanvasGroup _group;
        private float _startAlpha;
        public float _finishAlpha;
        
        public override void Init()
        {
            _group = GetComponent<CanvasGroup>();
            _startAlpha = _group.alpha;
            base.Init();
        }

        public override void UpdateEffect()
        {
            base.UpdateEffect();
            var per = GetPercentThroughEffect();
            _group.alpha = Mathf.Lerp(_startAlpha, _finishAlpha, per);
        }
    }
}
