/*
 * Eases an orthographic camera's size and position toward targets that ShowPoints sets, once per
 * frame. Init stores the camera's z, sets the allowed size range to 80%..100% of the starting
 * orthographic size, and starts the update. Callers change how quickly the zoom follows through
 * SetLerpSpeed. The position always follows at the fixed _moveLerpSpeed.
 */
using System;
using DG.Tweening;
using MEC;
using UnityEngine;
using UnityEngine.Rendering;
using Random = UnityEngine.Random;

namespace Ixnenex
{
    public class CameraFollowPlayer : KTBehavior
    {
        MinMax _sizeRange;
        Camera _camera;
        string _tag;
        float _lerpSpeed = 0.1f;
        float _targetSize, _moveLerpSpeed = 0.1f;
        Vector3 _targetPosition, _maxCameraExtents;
        float _zPos;
       

        public void Init()
        {
            _zPos = transform.position.z;
            _tag = Routines.GetTag(this, "zoom");
            _camera = GetComponent<Camera>();
            _maxCameraExtents = _camera.OrthographicBounds().extents;
            _sizeRange = new MinMax(_camera.orthographicSize * 0.8f, _camera.orthographicSize);
            
            Timing.RunCoroutine(TimeUtils.DoUpdate(OnEveryFrame, this), _tag);
        }

        public void SetLerpSpeed(float newSpeed)
        {
            _lerpSpeed = newSpeed;
        }


        public void ShowPoints(Vector3 a, Vector3 b)
        {
            var diff = a - b;
            var mag = diff.magnitude;
            // The distance between the two points, clamped by _sizeRange, becomes the target size.
            // Passing the same point twice gives a distance of 0.
            _targetSize = _sizeRange.Clamp(mag);
            // The camera aims 40% of the way from a to b. Its z is set back to the stored camera z
            // so that the lerp never moves it along z.
            _targetPosition = Vector3.Lerp(a, b, 0.4f);

            _targetPosition.z = _zPos;
        }

        public void OnEveryFrame()
        {
            // Both lerps use fixed fractions per frame, so the easing speed depends on the frame
            // rate.
            _camera.orthographicSize = Mathf.Lerp(_camera.orthographicSize, _targetSize, _lerpSpeed);
            transform.position = Vector3.Lerp(transform.position, _targetPosition, _moveLerpSpeed);
        }
    }
}
