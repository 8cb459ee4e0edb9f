/*
 * Draws a ball's predicted jump arc with a LineRenderer and keeps the sampled points for
 * GetLandingPosition. Init must run first. Every Show call clears the old points and toggles the
 * line, and only a call given a velocity refills it with 100 points.
 */
using UnityEngine;

namespace PingPong
{
    public class BallPathView : MonoBehaviour
    {
        GameObject _target;
        private LineRenderer _line;
        private Rigidbody2D _body;
        private Vector3[] _points;

        public void Init(Rigidbody2D body)
        {
            _points = new Vector3[0];
            _line = GetComponent<LineRenderer>();
            _body = body;
        }

        public Vector3 GetLandingPosition()
        {
            if (_points.Length == 0)
            {
                Debug.LogWarning("Tried to get landing position when there were no points.");
            }
            // Picks the point three quarters of the way along the path; with 100 points that is
            // index 75.
            var pointTarg = Mathf.RoundToInt(_points.Length * .75f);
            pointTarg = Mathf.Clamp(pointTarg, 0, _points.Length);
            return _points[pointTarg];
        }

        public void Show(bool state, Vector3? currentPosition = null, Vector2? jumpVelocity = null)
        {
            _points = new Vector3[0];
            _line.enabled = state;
            // Without a velocity the path stays empty, and a position must be passed whenever a
            // velocity is.
            if (jumpVelocity == null) return;
            var jumpVel = jumpVelocity.Value;
            var initialPosition = currentPosition.Value;
            
            float timeNeededToRiseTarget = jumpVel.y * -2;
            float gravity = (Physics.gravity.y * _body.gravityScale);
            // Gravity is negative, so this is 2·vy/|g|, the time to return to launch height. For
            // example, vy 5 with gravity −9.81 and scale 1 gives about 1.02 s.
            float timeUsed = timeNeededToRiseTarget / gravity;

            var targetPosition = transform.position;

            float distanceX = timeUsed * jumpVel.x;
            targetPosition.x += distanceX;

            // Half of gravity, the t² coefficient in y = ½g·t² + vy·t + y0 below.
            float distanceY = 0.5f * gravity;

            var steps = 100;
            _points = new Vector3[steps];
            _line.positionCount = steps;
            for (int c = 0; c < steps; c++)
            {
                // per runs from 0 to 0.99, so the last point falls just short of the landing time.
                var per = (float) c / (float) steps;
                
                
                var time = timeUsed * per;
                
                var amplitudeY = (distanceY * Mathf.Pow(time, 2)) + (jumpVel.y * time) + initialPosition.y;
                
                // X moves linearly from this transform's x, while y starts from the given
                // position's y.
                _points[c] = new Vector3(Mathf.Lerp(transform.position.x, targetPosition.x, per), amplitudeY, transform.position.z);
            }

            _line.SetPositions(_points);
        }
    }
}
