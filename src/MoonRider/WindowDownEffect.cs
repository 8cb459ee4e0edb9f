/*
 * Slides a UI element from its Init position toward the anchored position of _downPos as the
 * effect advances. Progress 0 is the start and 1 is the target, so 0.5 puts it halfway.
 */
using UnityEngine;

namespace MoonRider
{
    public class WindowDownEffect : FantasyEffect
    {
        public RectTransform _downPos;
        private RectTransform _thisRT;

        private Vector2 _startPos;
        public override void Init()
        {
            _thisRT = GetComponent<RectTransform>();
            _startPos = _thisRT.anchoredPosition;
            base.Init();
        }

        public override void UpdateEffect()
        {
            base.UpdateEffect();
            var per = GetPercentThroughEffect();
            _thisRT.anchoredPosition = Vector2.Lerp(_startPos, _downPos.anchoredPosition, per);
        }
    }
}
