/*
 * Base class for effects driven by the game model's immersion value. GetPercentThroughEffect maps
 * immersion into _effectRange, then through _effectCurve, while Init, UpdateEffect and Reset are
 * empty hooks for subclasses.
 */
using UnityEngine;

namespace MoonRider
{
    public class FantasyEffect : KTBehavior
    {
        public AnimationCurve _effectCurve;
        public MinMax _effectRange;

        private FantasyManager _fantasyManager;
        
        public virtual void Init()
        {
        }
        
        public virtual float GetPercentThroughEffect(bool clamp = true)
        {
            var percentIn = _effectRange.PercentIn(MRGameModel.instance.GetImmersion());
            // When fantasy is forced off, the effect reports full progress, 1, whatever the
            // immersion.
            if (MRGameModel.instance._forceFantasyOff)
            {
                return 1f;
            }

            return clamp ? Mathf.Clamp01(_effectCurve.Evaluate(percentIn)) : _effectCurve.Evaluate(percentIn);
        }

        public virtual void UpdateEffect()
        {            
        }

        public virtual void Reset()
        {
        }

    }
}
