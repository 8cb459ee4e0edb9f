using UnityEngine;

namespace MoonRider
{
    /// <summary>
    /// On the moon, which rides in the camera: puts it at the tilt position inside the camera view.
    /// </summary>
    public class MoonFollowInput : KTBehavior
    {
        MinMax _xRange;
        MinMax _yRange;

        public void Init()
        {
            Bounds b = CameraUtils.OrthographicBounds(MRVO.instance._mainCamera);
            _xRange = new MinMax(-b.extents.x, b.extents.x);
            _yRange = new MinMax(-b.extents.y, b.extents.y);
        }

        /// <summary>
        /// (0, 0) is the bottom left of the view and (1, 1) the top right, in camera-local units.
        /// </summary>
        public void UpdatePosition(Vector2 screenPercent)
        {
            transform.localPosition = new Vector3(_xRange.GetLerped(screenPercent.x), _yRange.GetLerped(screenPercent.y), transform.localPosition.z);
        }
    }
}
