/*
 * Builds a swipe path as a fixed number of points shaped by two animation curves, then tracks
 * which points the player's input has touched. Init must run first to capture the camera's
 * half-size. GenerateSwipe creates the points and resets the flags, ReceiveSwipeInput marks
 * points, and EvaluatePercentSwipeComplete reports the fraction marked. ClearSwipe nulls both
 * arrays, so the input and progress methods need a generated swipe. Distances are compared squared
 * throughout.
 */
using UnityEngine;

namespace TroubleCat
{
    public class CatSwipeInput : SingletonKTBehavior<CatSwipeInput>
    {
        /// <summary>
        /// Compared against a squared distance, so 0.6 means a radius of about 0.77 world units.
        /// </summary>
        public float _requiredSqrDistanceForNode = 0.6f;

        public AnimationCurve _inputXCurve;
        public AnimationCurve _inputYCurve;

        public int _pointsPerCurve;
        public Vector2[] _curveNodes;
        public bool[] _reachedNodes;
        /// <summary>
        /// -1 means no point has been reached. Only ClearSwipe sets it, and GenerateSwipe leaves it
        /// unchanged.
        /// </summary>
        public int _lastNdxReached;

        Vector3 _screenExtents;

        public void Init()
        {
            _screenExtents = CameraUtils.OrthographicBounds(
                    CBVO.instance._mainCamera).extents;
        }
        public void ReceiveSwipeInput(Vector2 input)
        {
            bool isAhead = false;

            // Scans in path order. Unreached points out of range are skipped until one point is
            // hit, and after that the first unreached miss ends the scan. One input can therefore
            // mark a run of neighbouring points, but nothing beyond a gap that follows them.
            for (int i = 0; i < _curveNodes.Length; i++)
            {
                var alreadyReached = _reachedNodes[i];
                if (alreadyReached)
                {
                    continue;
                }

                bool isWithinRange = Mathf.Abs((_curveNodes[i] - input).sqrMagnitude) < _requiredSqrDistanceForNode;
                if (isWithinRange)
                {
                    _lastNdxReached = i;
                    _reachedNodes[i] = true;
                    isAhead = true;
                }
                else
                {
                    if (isAhead)
                    {
                        return;
                    }
                }
            }
        }
        public float EvaluatePercentSwipeComplete()
        {
            int numNodesHit = 0;

            for (int i = 0; i < _reachedNodes.Length; i++)
            {
                if (_reachedNodes[i])
                {
                    numNodesHit++;
                }
            }

            // For example, 3 of 12 points reached gives 0.25, and an empty array gives NaN.
            return (float)numNodesHit / (float)_reachedNodes.Length;
        }
        public void ClearSwipe()
        {
            _lastNdxReached = -1;
            _reachedNodes = null;
            _curveNodes = null;
        }
        public bool TooFarFromFirstNode(Vector2 mPos) {
            if (_curveNodes == null || _lastNdxReached > -1)       //only return true the _currNode is 0...
                                // because if it started towards the 1st node, then it should have to come back to the first...
            {
                return false;
            }

            // Until some point is reached, input must stay within the same radius of the first
            // point.
            float sqrMag = Mathf.Abs((_curveNodes[0] - mPos).sqrMagnitude);

            return (sqrMag > _requiredSqrDistanceForNode);
        }
        public Vector2[] GenerateSwipe(SwipeReason reason, float areaScale)
        {
            _curveNodes = new Vector2[_pointsPerCurve];
            _reachedNodes = new bool[_pointsPerCurve];

            _inputXCurve = CBGameModel.instance.GetXCurve();
            _inputYCurve = CBGameModel.instance.GetYCurve();

            var startPos = new Vector2(0.0f, 1.0f);

            var areaWithScale = _screenExtents * areaScale;

            // With a scaled area of 4 by 2, the center is (2, 0) and the final position is (-2,
            // 2). Only x and y of the extents are used.
            var centerPos = new Vector2(
                    startPos.x + (areaWithScale.x * 0.5f),
                    startPos.y - (areaWithScale.y * 0.5f));

            var finalPos = new Vector2(
                    startPos.x - (areaWithScale.x * 0.5f),
                    startPos.y + (areaWithScale.y * 0.5f));

            var centerPosAdded = centerPos;

            // HIDE starts from finalPos and flips the x span. Together with the negations below,
            // and with curves rising from 0 to 1, an attack path runs from (2, 0) toward (-2, 2)
            // and a hide path runs from (-2, 2) toward (2, 0).
            if (reason == SwipeReason.HIDE)
            {
                centerPosAdded = finalPos;
                areaWithScale.x *= -1;
            }

            for (int i = 0; i < _pointsPerCurve; i++)
            {
                // Divides by the count rather than the count minus one, so with 10 points the
                // curves are sampled at 0, 0.1 … 0.9 and never at 1.
                var percentThrough = (float)i / (float)_pointsPerCurve;
                var xCurveValue = _inputXCurve.Evaluate(percentThrough);
                var yCurveValue = _inputYCurve.Evaluate(percentThrough);

                var emptyVec = new Vector2(
                    Mathf.Lerp(0.0f, areaWithScale.x, xCurveValue),
                    Mathf.Lerp(0.0f, areaWithScale.y, yCurveValue));

                emptyVec.x *= -1;

                if (reason == SwipeReason.HIDE)
                {
                    emptyVec.y *= -1;
                }

                emptyVec += centerPosAdded;

                _curveNodes[i] = emptyVec;
                _reachedNodes[i] = false;
            }

            return _curveNodes;
        }
    }
}
