/*
 * Shakes every direct child at once, with a rotation punch about z and a position punch in x and
 * y. Each child gets its own random strengths, but all share one random duration. The tag is
 * created on first use.
 */
using UnityEngine;
using DG.Tweening;

namespace TroubleCat
{
    public class PunchChildren : KTBehavior
    {
        public MinMax _punchTime;
        public MinMax _punchRotPower;
        public MinMax _punchPosPower;

        public Ease _easeType;

        string _tag;

        public void PunchAllObjects()
        {
            if (string.IsNullOrEmpty(_tag))
            {
                _tag = Routines.GetTag(this, "puchi");
            }

            // Drawn once per call so that all children finish together.
            var totalTime = _punchTime.GetRandom();

            foreach (Transform child in transform)
            {
                var rotForce = VectorUtils.GetRandomDirections(new Vector3(0.0f, 0.0f, 1.0f));
                rotForce *= _punchRotPower.GetRandom();

                var posForce = VectorUtils.GetRandomDirections(new Vector3(1.0f, 1.0f, 0.0f));
                posForce *= _punchPosPower.GetRandom();

                child.DOPunchRotation(rotForce, totalTime)
                    .SetEase(_easeType)
                    .SetId(_tag);
                child.DOPunchPosition(posForce, totalTime, 10, 1.0f, false)
                    .SetEase(_easeType)
                    .SetId(_tag);
            }
        }
    }
}
