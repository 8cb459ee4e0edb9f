/*
 * Zooms the orthographic camera out by up to _maxZoomOut times and shifts it toward a zoomed-out
 * position. A 0–1 percent drives both, passed through _zoomCurve. Init first shrinks the ortho
 * size on devices thinner than 1.333, then captures the baseline size and position. UpdateZoom
 * eases toward the targets each call, fast when zooming out and slow when zooming back in.
 */
using UnityEngine;

namespace FrogJump
{
    public class CameraPivotZoom : SingletonKTBehavior<CameraPivotZoom>
    {

        Camera _mainCam;
        float _originalOrthoSize;
        MinMax _zoomMultRange;

        Vector3 _originalCamPos;
        Vector3 _zoomedOutPos;

        public float _percentZoomedOut;

        public float _lerpSpeedUp = 1f;
        public float _lerpSpeedDown = 0.02f;

        public float _maxZoomOut = 2f;

        public AnimationCurve _zoomCurve;

        public void Init()
        {
            
            _mainCam = FJVO.instance._mainCamera;

            // Zoom Out Based On Device
            float thinness = App.instance._device._thinness;
            float defaultThinness = 1.333f;
            float devicePercent = 1f;

            if (thinness > defaultThinness)
            {
                // Example: a thinness of 2 gives 1.333 / 2 ≈ 0.667 of the original size.
                devicePercent = defaultThinness / thinness;
            }
            _mainCam.orthographicSize *= devicePercent;

            // Set Zoom Ranges
            _zoomMultRange = new MinMax(1, _maxZoomOut);
            _originalOrthoSize = _mainCam.orthographicSize;
            _originalCamPos = _mainCam.transform.localPosition;

            // Example: with a max of 2 and a size of 5, the camera rises 5 units at full zoom.
            float heightIncrease = _maxZoomOut * _originalOrthoSize - _originalOrthoSize;
            // Uses the half-width of the original bounds as the horizontal shift.
            float widthPercent = FJVO.instance._originalCameraBounds.extents.x;


            _zoomedOutPos = _originalCamPos + new Vector3(widthPercent, heightIncrease);

        }

        public void UpdateZoom(float newPercent)
        {
            // Input outside 0–1 is clamped before the curve is applied.
            _percentZoomedOut = Mathf.Clamp01(newPercent);
            float adjustedPercent = _zoomCurve.Evaluate(_percentZoomedOut);

            float newOrthoSize = _zoomMultRange.GetLerped(adjustedPercent) * _originalOrthoSize;
            Vector3 newCamPos = Vector3.Lerp(_originalCamPos, _zoomedOutPos, adjustedPercent);

            // A lerp factor of 1 makes zooming out instant, while 0.02 covers only 2% of the gap
            // per call when zooming back in.
            float lerpSpeed = _mainCam.orthographicSize < newOrthoSize ? _lerpSpeedUp : _lerpSpeedDown;
            _mainCam.orthographicSize = Mathf.Lerp(_mainCam.orthographicSize, newOrthoSize, lerpSpeed);
            _mainCam.transform.localPosition = Vector3.Lerp(transform.localPosition, newCamPos, lerpSpeed);

        }
    }
}
