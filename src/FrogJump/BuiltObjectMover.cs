/*
 * Moves an object horizontally as a parallax layer that follows the camera's travel, plus a steady
 * drift. Init records the starting camera and object x, picks a random speed and drift, and
 * registers the object in the game model's mover list; UpdateMover recomputes x from those each
 * call.
 */
using UnityEngine;

namespace FrogJump
{
    public class BuiltObjectMover : KTBehavior
    {
        float _objSpeed;
        public MinMax _speedRange;
        public MinMax _forceMoveRange = new MinMax(0, 0);
        [HideInInspector]
        public float _forceMoveSpeedMult = 1;

        float _startCamX;
        float _originalPos;

        float _forceMoveAmount;
        float _forceMoved;

        public void Init(float speedMult = 1)
        {
            _objSpeed = _speedRange.GetRandom() * speedMult;
            _forceMoveAmount = _forceMoveRange.GetRandom();
            _startCamX = FJVO.instance._mainCamera.transform.position.x;
            _originalPos = transform.position.x;

            FJGameModel.instance._movers.Add(this);

        }
        public void UpdateMover()
        {
            // The drift accumulates over time and is scaled by _forceMoveSpeedMult.
            _forceMoved += _forceMoveSpeedMult * _forceMoveAmount * Time.deltaTime;
            float camDif = _startCamX - FJVO.instance._mainCamera.transform.position.x;
            // Example: if the camera moved +10 and the speed is 0.5, camDif is -10 and the object
            // shifts -5.
            float x = _originalPos + camDif * _objSpeed;
            transform.position = new Vector3(x + _forceMoved, transform.position.y, transform.position.z);
        }
    }
}
