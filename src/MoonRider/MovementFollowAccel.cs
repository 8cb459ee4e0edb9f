using UnityEngine;

namespace MoonRider
{
    /// <summary>
    /// Drifts an object (the background) a little way from its start with the tilt.
    /// </summary>
    public class MovementFollowAccel : KTBehavior
    {
        float _amount;
        Vector3 _startPosition;

        public void Init(float amount)
        {
            _amount = amount;
            _startPosition = transform.localPosition;
        }

        /// <summary>
        /// Centred input (.5, .5) leaves the object at its start; the edges move it half the
        /// amount either way.
        /// </summary>
        public void UpdateBackgroundPosition(Vector2 screenPercent)
        {
            transform.localPosition = _startPosition + new Vector3((screenPercent.x - .5f) * _amount, (screenPercent.y - .5f) * _amount, 0);
        }
    }
}
