/*
 * A dot that drifts against the player's finger movement and springs back to its reset position
 * once the finger lifts. Active_Update pushes velocity opposite to the finger's movement direction
 * and moves the dot by that velocity. Inactive_Update pulls it back and slows it down near home.
 * _inactive stops the return once the dot is close enough.
 */
using DG.Tweening;
using UnityEngine;

namespace CatchMe
{
    public class Chasable_Inertia : Chasable_Debug, Chasable
    {
        private float _acceleration = .02f;

        public Vector3 _currVelocity;

        /// <summary>
        /// This is the square of the camera's half-height. Inside that radius, the return movement
        /// is damped.
        /// </summary>
        public float _sqrScreenHeight;
        
        private bool _inactive;

        public override void OnStartLevel()
        {
            base.OnStartLevel();
            _sqrScreenHeight = Mathf.Pow(_camBounds.extents.y, 2);
        }

        public override void OnReset() {
            // The base reset is not called, so only the update counter is cleared.
            _updates = 0;
        }

        public override void Active_Update(Vector2 position)
        {
            _inactive = false;

            UpdatePlayerDelta(position);

            // The first two updates are skipped, while the finger movement is still being
            // measured.
            if (_updates < 2)
            {
                return;
            }
            
            Vector3 normalized = (Vector3)CameraUtils.FromScreenPercent(_camBounds, _playerDelta).normalized;

            //dot minus direction
            _currVelocity -= normalized * _acceleration;
            _dot.position += _currVelocity;
        }

        public override void Inactive_Update()
        {
            base.Inactive_Update();
            if (_inactive)
            {
                return;
            }
            //decelerate
            Vector3 usingPos = (_dot.position - (Vector3)_resetPosition);
            // Speed builds in proportion to frame time toward the reset point. Velocity points
            // away from home here and is subtracted from the position below.
            _currVelocity += usingPos.normalized * _acceleration * Time.deltaTime * 100f;

            float currentSqr = Mathf.Abs(Vector3.SqrMagnitude(usingPos));
            if (currentSqr < _sqrScreenHeight)
            {
                // Within about 0.32 units (√0.1) the dot stops updating until the next active
                // frame.
                if (usingPos.sqrMagnitude < .1f)
                {
                    _inactive = true;
                }
                else
                {
                    // Damping grows stronger near home. With a half-height of 5 and a distance of
                    // 2, 4 / 25 = 0.16, so velocity becomes the average of v and 0.16 v, which is
                    // 0.58 v.
                    Vector3 forceStart = Vector3.Lerp(Vector3.zero, _currVelocity, currentSqr / _sqrScreenHeight);
                    _currVelocity = Vector3.Lerp(_currVelocity, forceStart, .5f);
                }
            }

            _dot.position -= _currVelocity;
        }
    }
}
