/*
 * A chaser that jumps between corners and the middle through Chasable_Corners' movement. When it
 * moves between corners, it first slides outward past the old corner and then slides in from past
 * the new one. Go decides between a direct tween to the middle and the two-step Comeback
 * coroutine. Both paths end in CompleteMovement. OnReset stops the tween and the coroutine.
 */
using DG.Tweening;
using MEC;
using UnityEngine;

namespace CatchMe
{
    public class Chasable_Hiding : Chasable_Corners, Chasable
    {
        [HideInInspector]
        public ChasableUtils _utils;

        private bool _isInMiddle = true;
        /// <summary>
        /// A scale factor applied to corner positions. It places the dot 1.5 times as far from the
        /// world origin as the corner itself.
        /// </summary>
        private float _hideDistance = 1.5f;
        private float _hideTime = .25f;

        private string _hideTag;

        public override void OnStartLevel()
        {
            _hideTag = Routines.GetTag(this, "hide");
            base.OnStartLevel();
        }

        private System.Collections.IEnumerator Comeback(Vector3 pos)
        {
            Routines.Kill(_hideTag);
            MonoBehaviour.print("COMING BACK?");
            MonoBehaviour.print("CURRENT CORNER: " + _currentCorner);
            // Reads the corner from the base class's _utils, not the hidden field declared here.
            Vector3 justAboveOld = base._utils.GetCorner(_currentCorner, _mult) * _hideDistance;
            Vector3 justAboveNew = pos * _hideDistance;
            _dot.DOMove(justAboveOld, _hideTime).SetEase(Ease.InQuad).SetId(_hideTag);
            yield return new WaitForSeconds(_hideTime);
            // Jumps the dot from outside the old corner to just outside the new one before sliding
            // it in.
            _dot.position = justAboveNew;
            _dot.DOMove(pos, _hideTime).SetEase(Ease.OutQuad).SetTarget(_hideTag);
            yield return new WaitForSeconds(_hideTime);
            MonoBehaviour.print(justAboveOld + " and " + justAboveNew + " pos? " + pos);
            CompleteMovement();
            MonoBehaviour.print("BACK");
        }

        public override void Go(Vector3 pos)
        {
            // Vector3 == compares approximately, so a target very close to _middle also counts as
            // the middle.
            _isInMiddle = pos == _middle;
            _moving = true;

            if (_isInMiddle)
            {
                // Moving to the middle is one 0.5 s eased tween, with no hiding step.
                _dot.DOMove(pos, _hideTime * 2f).SetEase(Ease.InOutCubic).OnComplete(CompleteMovement).SetId(_hideTag);
            }
            else
            {
                // Started by name so that OnReset's StopCoroutine("Comeback") can stop it.
                StartCoroutine("Comeback", pos);
            }
        }

        public override void OnReset()
        {
            Routines.Kill(_hideTag);
            StopCoroutine("Comeback");
            base.OnReset();
        }
    }

}
