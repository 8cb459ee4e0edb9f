/*
 * Keeps the camera's left edge a fixed fraction of the original view width behind the frog, and
 * eases the camera's height. Init derives the distances and heights from the original camera
 * bounds and the device shape, so it must run before UpdateCamera. Each UpdateCamera call computes
 * a target position and then moves 15% of the way there horizontally and 5% vertically.
 */
using UnityEngine;
using FrogJump;

namespace FrogJump
{
    public class CameraFollowFrog : SingletonKTBehavior<CameraFollowFrog>
    {
        float _distLeftOfFrog;
        float _yWhenShowingAdvice;
        float _yWhenNormal;

        float _yOffsetWhenSwimming;
        float _yOffsetAtHome;

        [HideInInspector]
        public float _percentFromLeft = 0.2f;
        float _lerpSpeed = 0.15f;

        float _yLerpSpeed = 0.05f;

        float _adviceYPercent = 0.1f;

        public void Init(float percentFromLeft)
        {
            _percentFromLeft = percentFromLeft;
            var b = FJVO.instance._originalCameraBounds;
            // Example: with a view 20 wide and 0.2 from the left, the frog sits 4 units right of
            // the edge.
            _distLeftOfFrog = (b.max.x - b.min.x) * _percentFromLeft;

            // The offset equals 10% of the original view height.
            float adviceYOffset = Mathf.Lerp(b.min.y, b.max.y, _adviceYPercent) - b.min.y;

            _yWhenNormal = transform.position.y;
            _yWhenShowingAdvice = _yWhenNormal - adviceYOffset;

            // Devices whose _howMuchThinnerThaniPad is below 1 get the view lowered by 0.1.
            _yOffsetWhenSwimming = App.instance._device._howMuchThinnerThaniPad < 1f ? -0.1f : 0;
            _yOffsetAtHome = App.instance._device._howMuchThinnerThaniPad < 1f ? -0.1f : 0;
        }
        public void UpdateCamera()
        {
            float desiredMinX = FJVO.instance._frog.transform.position.x - _distLeftOfFrog;
            float currentMinX = FJVO.instance._mainCamera.OrthographicBounds().min.x;

            Vector3 oldPos = transform.position;
            // Shifting by the gap between desired and current left edges moves that edge onto its
            // target.
            Vector3 newPos = oldPos + new Vector3(desiredMinX - currentMinX, 0, 0);

            float desiredY = AdviceView.instance._showing ? _yWhenShowingAdvice : _yWhenNormal;
            newPos.y = desiredY;
            if (FrogBehavior.instance._locationState == FrogLocationState.POND)
            {
                newPos.y += _yOffsetWhenSwimming;
            }
            if (!FJGameModel.instance._didFirstJump)
            {
                // Before the first jump, the home offset applies unless the button is held and
                // leaving the island is allowed.
                if (!Input.GetMouseButton(0) || !FJGameModel.instance._canLeaveIsland)
                    newPos.y += _yOffsetAtHome;
            }
            Vector3 newPosition = new Vector3(Mathf.Lerp(oldPos.x, newPos.x, _lerpSpeed),
                                              Mathf.Lerp(oldPos.y, newPos.y, _yLerpSpeed),
                                              newPos.z);
            transform.position = newPosition;
        }
    }
}
