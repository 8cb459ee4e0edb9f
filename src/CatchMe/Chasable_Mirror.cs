/*
 * Moves the dot to mirror the finger through the centre of the camera view, easing toward that
 * point each frame. When the finger lifts, it eases back to where it started.
 */
using UnityEngine;

namespace CatchMe
{
    public class Chasable_Mirror : Chasable_Debug
    {
        private Vector3 _startPos;
        private ChasableUtils utils;

        public override void OnStartLevel()
        {
            base.OnStartLevel();

            utils = new ChasableUtils();
            utils.Init();

            _startPos = _dot.position;
        }

        public Vector3 GetExactMirrorPosition(Vector3 fingerPos)
        {
            Vector3 center = _camBounds.center;
            center.z = _dot.position.z;
            // Reflects the finger through the centre, giving 2 × centre − finger. With the centre
            // at (0, 0) and the finger at (2, 1), the target is (−2, −1).
            Vector3 toFingerPosDelta = center - fingerPos;
            Vector3 pos = center + toFingerPosDelta;

            return pos;
        }

        public override void Inactive_Update()
        {
            // Each frame closes 10% of the remaining gap, so the return slows as the dot gets
            // close.
            _dot.position = Vector3.Lerp(_dot.position, _startPos, 0.1f);
        }

        public override void Active_Update(Vector2 position)
        {
            Vector3 fingerPos = utils.FingerScreenToWorld(_mainCamera, position, _dot);
            _dot.position = Vector3.Lerp(_dot.position, GetExactMirrorPosition(fingerPos), 0.1f);
        }
    }
}
