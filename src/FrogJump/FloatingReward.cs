using DG.Tweening;
using UnityEngine;

namespace FrogJump
{
    /// <summary>
    /// The mission's thing to find, bobbing on the water. The frog wins in its "zone" child and
    /// fails once past its right edge (FJGameModel.SetLastRewardX).
    /// </summary>
    public class FloatingReward : KTBehavior
    {
        public float _floatDist = 0.02f;
        public float _floatTime = 1.5f;
        string _tag;

        public void Init()
        {
            _tag = Routines.GetTag(this, "floatrew");
            Transform floating = transform.Find("FloatingReward");
            floating.DOLocalMoveY(floating.localPosition.y + _floatDist, _floatTime)
                    .SetEase(Ease.InOutSine)
                    .SetLoops(-1, LoopType.Yoyo)
                    .SetId(_tag);
        }
    }
}
