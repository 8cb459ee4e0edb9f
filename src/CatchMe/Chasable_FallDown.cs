/*
 * A dodging level. While the finger is down, walls spawn past the right edge of the screen and
 * slide left, and touching one restarts the level. StartActive clears old walls and starts two
 * tagged coroutines. One updates the spawn delay and the vertical spread from how far the finger
 * body is from the dot. The other spawns walls using those values. Active_Update moves a
 * Rigidbody2D finger body to the touch point and re-arms _canHitWall. HitWallTrigger is the entry
 * point for wall contact, and it asks the controller to reset the level. ClearWalls, called on
 * start and reset, destroys the tracked walls and kills everything registered under the walls tag.
 */
using DG.Tweening;
using MEC;
using System.Collections.Generic;
using UnityEngine;

namespace CatchMe
{
    public class Chasable_FallDown : Chasable_Debug
    {
        private Transform _wallParent;
        private List<Transform> _wallTransforms;
        public GameObject _wallPrefab;

        private string _wallsTag;
        
        /// <summary>
        /// A physics body that follows the finger in world space. Wall contact is measured against
        /// it.
        /// </summary>
        private Rigidbody2D _playerFingerBody;
        private Vector3 _lastFingerWorldPosition;
        private float _currentDelay;
        private float _currentOffsetRange;
        /// <summary>
        /// Bounds for the time between wall spawns, interpolated each frame by the finger's
        /// distance from the dot.
        /// </summary>
        private MinMax delayRange = new MinMax(0.25f, 1f);
        private MinMax yOffRange;
        /// <summary>
        /// Cleared by the first wall hit, so one contact triggers only one reset. It is set again
        /// on the next Active_Update.
        /// </summary>
        private bool _canHitWall;

        public override void OnStartLevel()
        {
            // Until the distance coroutine runs, walls spawn at the longest delay.
            _currentDelay = delayRange._max;

            _wallParent = transform.Find("Walls");
            _playerFingerBody = transform.Find("FingerBody").GetComponent<Rigidbody2D>();
            _wallsTag = Routines.GetTag(this, "walls");
            _wallTransforms = new List<Transform>();
            _playerFingerBody.transform.localPosition = Vector3.zero;
            base.OnStartLevel();

            // Built from the camera bounds after the base call, with a span of three half-heights.
            yOffRange = new MinMax(_camBounds.extents.y * 3, 0);
        }

        public void HitWallTrigger(Collider2D coll)
        {
            MonoBehaviour.print("HIT YA");
            // Contacts during the first two active updates are ignored, because the finger body
            // may still be moving to the touch point.
            if (_updates < 2) return;
            if (!_canHitWall) return;

            MonoBehaviour.print("Hit wall: " + coll.transform.name);
            _canHitWall = false;
            CMController.instance.OnForceResetLevel();
        }

        public override void StartActive(Vector2 percent) {
            ClearWalls();
            _canHitWall = true;
            Timing.RunCoroutine(ChangeDelayBasedOnDistance(), _wallsTag);
            Timing.RunCoroutine(MakeWallsRoutine(), _wallsTag);
        }

        private IEnumerator<float> ChangeDelayBasedOnDistance()
        {
            // Uses the full view width to turn the finger-to-dot distance into a fraction.
            float screenWidth = _camBounds.extents.x * 2f;

            while (true)
            {
                float dist = Vector3.Distance(_playerFingerBody.transform.position, _dot.transform.position);
                float percentClose = dist / screenWidth;
                _currentDelay = delayRange.GetLerped(percentClose);
                _currentOffsetRange = yOffRange.GetLerped(percentClose);
                MonoBehaviour.print(_currentOffsetRange);
                // In MEC, yielding float.NegativeInfinity waits one frame.
                yield return float.NegativeInfinity;
            }
        }

        private IEnumerator<float> MakeWallsRoutine()
        {
            // Walls start one unit past the right edge of the camera, at its vertical centre.
            Vector3 wallStartPos = new Vector3(_camBounds.max.x + 1, _camBounds.center.y, _playerFingerBody.transform.position.z);
            Transform wallParent = transform.Find("Walls");
            int iter = 0;

            while (true)
            {
                iter++;

                GameObject newWall = Instantiate(_wallPrefab, wallStartPos, _wallParent.transform.rotation);
                
                // Gives a random offset within plus or minus half of _currentOffsetRange. For
                // example, a range of 6 gives a value between −3 and 3.
                float yOff = (Random.value - 0.5f) * _currentOffsetRange;
                // The end point takes the same vertical offset, so each wall moves straight across
                // to one unit past the left edge.
                Vector3 wallEndPos = wallStartPos;
                wallEndPos.x = _camBounds.min.x - 1;
                wallEndPos.y += yOff;
                newWall.transform.Translate(0f, yOff, 0f);
                newWall.transform.localEulerAngles = new Vector3(0, 0, 90);

                MazeWallTrigger[] triggers = newWall.transform.GetComponentsInChildren<MazeWallTrigger>();
                // Each trigger inside the prefab is initialised with this component.
                foreach (var trigger in triggers) trigger.Init(this);

                // Tracked so ClearWalls can destroy the wall later.
                _wallTransforms.Add(newWall.transform);

                newWall.name = "wall" + iter.ToString();

                newWall.transform.SetParent(wallParent);

                // Every wall takes 3 s to cross at a constant speed. The tween carries _wallsTag
                // so ClearWalls can stop it.
                newWall.transform.DOMove(wallEndPos, 3f).SetEase(Ease.Linear).SetId(_wallsTag);

                float counter = 0;
                // _currentDelay is read again every frame, so a change made by the distance
                // coroutine affects the wait already in progress.
                while (counter < _currentDelay)
                {
                    counter += Time.deltaTime;
                    yield return float.NegativeInfinity;
                }
            }
        }

        public override void Active_Update(Vector2 position) {
            _canHitWall = true;
            Vector3 newPos = new Vector3(position.x, position.y, 0f);
            Vector3 worldPos = _mainCamera.ScreenPointToRay(newPos).GetPoint(0f);

            UpdatePlayerDelta(position);

            _playerFingerBody.transform.position = new Vector3(worldPos.x, worldPos.y, 0);

            _updates++;
        }

        private void ClearWalls()
        {
            // Destroys the tracked walls, then replaces the list and kills the tagged routines and
            // tweens, so the spawner does not add to a list that is being emptied.
            for (int i = _wallTransforms.Count - 1; i >= 0; i--)
            {
                Destroy(_wallTransforms[i].gameObject);
            }

            _wallTransforms = new List<Transform>();
            Routines.Kill(_wallsTag);
        }

        public override void OnReset() {
            ClearWalls();
            base.OnReset();
        }

        
    }

}
