/*
 * Predicts a ballistic jump arc, draws it on a LineRenderer, and keeps the sampled points for
 * GetLandingPosition. Init must first receive the Rigidbody2D whose gravityScale scales gravity.
 * Every call to Show clears the points. If a jump velocity is given, Show samples 100 points along
 * the arc's flight time. Otherwise it only turns the line on or off.
 */
using MEC;
using UnityEngine;
using UnityEngine.PlayerLoop;
using UnityEngine.UI;
using UnityEngine.Rendering;

namespace Ixnenex
{
    public class JumperPathView : MonoBehaviour
    {

        GameObject _target;
        LineRenderer _line;
        Rigidbody2D _body;

        Vector3[] _points;


        public void Init(Rigidbody2D body)
        {
            _points = new Vector3[0];
            _line = GetComponent<LineRenderer>();
            _body = body;
        }

        public Vector3 GetLandingPosition()
        {
            // Before any arc has been computed, this returns the view's own position.
            if (_points.Length == 0)
            {
                Debug.LogWarning("Tried to get landing position when there were no points.");
                return transform.position;
            }
            // Takes the sample 75% of the way along the arc. With 100 points that is index 75. The
            // clamp keeps short arrays in range.
            var _landingPointIndex = Mathf.RoundToInt(_points.Length * 0.75f);
            _landingPointIndex = Mathf.Clamp(_landingPointIndex, 0, _points.Length - 1);
            return _points[_landingPointIndex];
        }

        public void Show(bool state, Vector3? currentPosition = null, Vector2? jumpVelocity = null)
        {
            _points = new Vector3[0];

            _line.enabled = state;
            if (jumpVelocity == null)
            {
                return;
            }

            var v = jumpVelocity.Value;
            // When a velocity is given, currentPosition is expected to be set too.
            var point = currentPosition.Value;

            // Gives the time t = -2 * vy / g to come back to the starting height. For example, vy
            // = 10 with g = -9.81 gives t of about 2.04 s. Gravity is Physics.gravity.y multiplied
            // by the body's gravityScale.
            var velocityDoubled = v.y * -2f;
            var yGravity = Physics.gravity.y * _body.gravityScale;
            var t = velocityDoubled / yGravity;
            var x = t * v.x;
            var endingPoint = transform.position;
            endingPoint.x += x;
            const float halfA = 0.5f;
            float a = yGravity * halfA;
            
            const int steps = 100;
            _points = new Vector3[steps];
            
            _line.positionCount = steps;
            
            for (int i = 0; i < steps; i++)
            {
                // The fraction runs from 0 to 0.99, so the last sample stops just short of
                // endingPoint.
                var percentage = i / (float) steps;
                var _x = t * percentage;
                // y = 0.5 * g * t^2 + vy * t + y0 is measured from the given position's y. x moves
                // linearly from this transform's x to endingPoint.x.
                var y = a * (Mathf.Pow(_x, 2)) + (v.y * _x) + point.y;
                _points[i] = new Vector3(Mathf.Lerp(transform.position.x, endingPoint.x, percentage), y,
                    transform.position.z);
            }
            _line.SetPositions(_points);
        }
    }
}
