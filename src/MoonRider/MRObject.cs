/*
 * Holds one spawnable object type's settings and its spawn cursor, _nextX, for a procedurally
 * built level. CanPlaceNext decides whether an object may spawn now. It checks the one-shot flag,
 * a random cooldown timer, a pop-in limit based on the last created object, and finally whether
 * the cursor lies beyond the camera x minus the offscreen offset. MakeNew then has the controller
 * create the object at the cursor and advances the cursor by a random distance. Init must run
 * first because it sets the camera, the timer and the baseline distance range.
 */
using UnityEngine;
using System;

namespace MoonRider
{
    [Serializable]
    public class MRObject
    {
        public MRObjectType _name;
        [HideInInspector]
        public float _nextX;

        public MinMax _randomDistance;
        public float _parallaxMotion;
        float _offscreenOffset;
        Transform _camera;
        public bool _prewarmable;
        public MinMax _originalRandomDistance;

        public bool _consumeable;
        bool _made;

        public MinMax _timeBeforeCanFire;
        float _nextTimeBeforeCanFire;
        Timer _timer;
        [HideInInspector]
        public Transform _lastCreatedObject;

        public void Log(object msg)
        {
        }
        /// <summary>
        /// Checks run in order and the first blocking one wins. For example, with camera x 10 and
        /// offset 3, normFov is 7 and the pop-in limit is 4. A last object at x 3 blocks, while a
        /// cursor at 8 with none of the earlier blocks succeeds. Success resets the timer and draws
        /// a new cooldown.
        /// </summary>
        public bool CanPlaceNext()
        {
            float normFov = (_camera.transform.position.x - _offscreenOffset);
            float diffToMakeSureDoesNotPopIn = normFov - _offscreenOffset;

            Log(normFov + " vs " + _nextX);

            if (_consumeable && _made)
            {
                Log("already consumed.");
            }
            else if (_timer.GetSeconds() < _nextTimeBeforeCanFire)
            {
                Log("cannot bc time");
            }
            else if (_lastCreatedObject != null && (diffToMakeSureDoesNotPopIn > _lastCreatedObject.position.x))
            {
                Log("cannot bc would be too far off screen");
            }
            else if (normFov < _nextX)
            {
                Log("success: " + _nextX);

                _timer.Reset();
                _nextTimeBeforeCanFire = _timeBeforeCanFire.GetRandom();
                _made = true;
                return true;
            }

            return false;
        }

        /// <summary>
        /// Clamps p to no more than camera x minus the offset, then optionally adds a random
        /// distance. For example, camera 10, offset 3 and p 9 give 7 plus the random step.
        /// </summary>
        public void ResetNextX(float p, bool addRandom = true)
        {
            _nextX = p;

            float normFov = (_camera.transform.position.x - _offscreenOffset);

            if (_nextX > normFov)
            {
                Debug.Log(_name + " was trying to nextX at " + p + ", but that is greater than " + normFov + ", so had to move it to the left a little.");
                _nextX = normFov;
            }

            if (addRandom)
            {
                _nextX += _randomDistance.GetRandom();
            }
        }

        public void SetNextX(float nextX)
        {
            _nextX = nextX;
        }

        /// <summary>
        /// Telephone poles are left alone. Other types set both ends of their spacing range to the
        /// stored original values times (1 − percent).
        /// </summary>
        public void ChangeIntensity(float percent)
        {
            if (_name == MRObjectType.TELE_UTIL)
            {
                return;
            }

            _randomDistance._min = _originalRandomDistance._min * (1 - percent);
            _randomDistance._max = _originalRandomDistance._max * (1 - percent);
        }

        /// <summary>
        /// For stars, spacing is scaled by 1 minus the level's star intensity, clamped to 0.01
        /// through 1; an intensity of 0.6 gives 0.4. While prewarming, a type that is not
        /// prewarmable only advances its cursor. Telephone poles reset their cursor to camera x
        /// minus the offset after each one.
        /// </summary>
        public void MakeNew(MoonRideLevel level, bool isPrewarming = false)
        {
            MinMax rand = _randomDistance;
            if (_name == MRObjectType.STAR)
            {
                var intensity = Mathf.Clamp(1 - level._starIntensity, 0.01f, 1f);
                rand = new MinMax(_randomDistance._min * intensity, _randomDistance._max * intensity);
            }

            float r = rand.GetRandom();

            if (isPrewarming && !_prewarmable)
            {
                _nextX += r;
                return;
            }

            _lastCreatedObject = MRGameController.instance.OnMakeLevelObject(_name, _nextX).transform;

            _nextX += r;

            if (_name == MRObjectType.TELE_UTIL)
            {
                //push to back of screen
                _nextX = _camera.transform.position.x - _offscreenOffset;
            }
        }

        /// <summary>
        /// The cursor starts at the camera's x position. The current distance range is stored as
        /// the baseline that ChangeIntensity scales from.
        /// </summary>
        public void Init(float offscreenOffset, Transform camera)
        {
            _made = false;
            _originalRandomDistance = _randomDistance;
            _timer = new Timer(_name.ToString());

            _nextTimeBeforeCanFire = _timeBeforeCanFire.GetRandom();
            _offscreenOffset = offscreenOffset;
            _camera = camera;
            _nextX = camera.position.x;
        }
    }
}
