/*
 * Tints the object's sprite from its starting color toward _finish by the fantasy progress on each
 * update; Init must run first to capture the renderer and start color.
 */
using UnityEngine;

namespace MoonRider
{
    public class MoonColorEffect : FantasyEffect
    {
        SpriteRenderer _ren;
        Color _start;
        public Color _finish;
        
        public override void Init()
        {
            _ren = GetComponent<SpriteRenderer>();
            _start = _ren.color;
            base.Init();
        }

        public override void UpdateEffect()
        {
            base.UpdateEffect();
            float progress = GetPercentThroughEffect();
            _ren.color = Color.Lerp(_start, _finish, progress);

        }
    }
}
