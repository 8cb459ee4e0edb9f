/*
 * A dog that hops around near its start point until the player's finger gets close, then reacts to
 * a series of shrinking distance thresholds. It growls at each threshold it is allowed to notice,
 * or runs off screen and fades out. OnStartLevel builds the routine tags and records the start
 * point. StartIdle begins the endless wander. StartActive stops wandering, and Active_Update then
 * compares the finger distance with _closenesses on every call. HeedCloseness and Flee share
 * _closenessesHeeded, _isCalm and _canBeGotten with the update, and OnReset restores all three.
 */
using MEC;
using DG.Tweening;
using System.Collections.Generic;
using UnityEngine;

namespace CatchMe
{
    public class Chasable_Dog : Chasable_Debug
    {
        /// <summary>
        /// Thresholds already growled at, in the order reached. Its Count sets how loud the next
        /// growl is.
        /// </summary>
        public List<float> _closenessesHeeded;

        /// <summary>
        /// Distances in world units, from farthest to nearest. Active_Update depends on this
        /// descending order to stop at the first one the finger has not reached.
        /// </summary>
        private float[] _closenesses = new float[] { 4f, 3f, 2f, 1f };

        /// <summary>
        /// Set to false for GetCalmDownTime() seconds after each growl. Crossing another threshold
        /// during that time makes the dog flee.
        /// </summary>
        private bool _isCalm = true;
        private bool _canBeGotten = true;

        private string _calmTag;
        private string _growlTag;
        private string _moveTag;

        private float _baseGrowlTime = 1f;

        private float _wanderArea = 1f;
        private bool _hasFleed = false;

        private Vector3 _startPosition;

        private float GetCalmDownTime()
        {
            return _baseGrowlTime;
        }

        private IEnumerator<float> CalmDownRoutine()
        {
            float calmTime = GetCalmDownTime();
            _isCalm = false;
            yield return Timing.WaitForSeconds(calmTime);
            _isCalm = true;
        }
        
        public override void OnStartLevel()
        {
            // The tags are made before the base call, so each later Kill and RunCoroutine in this
            // class has a tag to use.
            _calmTag = Routines.GetTag(this, "calm");
            _moveTag = Routines.GetTag(this, "move");
            _growlTag = Routines.GetTag(this, "growl");

            base.OnStartLevel();
            // Read after base.OnStartLevel, and then used as the anchor of every wander target.
            _startPosition = _dot.position;
        }

        public override void StartIdle()
        {
            base.StartIdle();
            Timing.RunCoroutine(WanderRoutine(), _moveTag);
        }

        /// <summary>
        /// Jumps the dot to position and returns the tween's length, so callers can wait for it to
        /// finish. For example, a distance of 1 at speed 1 gives round(10) = 10 jumps, 10 × 0.2 = 2
        /// s and a height of 0.1. At speed 3 it gives round(3.33) = 3 jumps in 0.2 s with a height
        /// of 0.3. A distance of 0 gives 0 jumps and 0 s.
        /// </summary>
        private float RunTo(Vector3 position, float speed)
        {
            float distance = Mathf.Abs(Vector3.Distance(position, _dot.position));
            int jumps = Mathf.RoundToInt(distance / 0.1f * (1f / speed));
            float animTime = jumps * 0.2f * (1f / speed);
            float jumpHeight = 0.1f * speed;
            _dot.DOJump(position, jumpHeight, jumps, animTime).SetEase(Ease.Linear).SetId(_moveTag);
            return animTime;
        }

        private IEnumerator<float> WanderRoutine()
        {
            while (true)
            {
                // Picks a point in a square of side _wanderArea that lies above and to the right
                // of the start point, because both offsets are non-negative.
                Vector3 nextPos = _startPosition + new Vector3(_wanderArea * Random.value, _wanderArea * Random.value, 0f);
                // The first leg after a flee runs at triple speed, and the flag is then cleared so
                // later legs go back to speed 1.
                float time = RunTo(nextPos, _hasFleed ? 3 : 1);
                _hasFleed = false;
                yield return Timing.WaitForSeconds(time);
                // Adds a random pause of 0 to 1 s between legs.
                yield return Timing.WaitForSeconds(Random.value * 1f);
            }
        }

        public override void StartActive(Vector2 position)
        {
            // The wander loop and any running jump tween share _moveTag, so this one Kill stops
            // both.
            Routines.Kill(_moveTag); //freeze walking around
            MonoBehaviour.print("STARTACTIVE");
        }

        public override void Active_Update(Vector2 position) {
            // Once the dog has fled, finger movement is ignored until OnReset.
            if (!_canBeGotten) return;

            base.Active_Update(position);

            // Turns the screen point into a world point on the z = 0 plane. Both z values are then
            // zeroed so only the x/y distance counts.
            Vector3 worldPos = _mainCamera.ScreenPointToRay(new Vector3(position.x, position.y, 0f)).GetPoint(0f);
            worldPos.z = 0f;
            Vector3 dotPos = _dot.position;
            dotPos.z = 0;
            float dist = Vector3.Distance(worldPos, dotPos);

            for (int j = 0; j < _closenesses.Length; j++) {
                // Shows how many thresholds index j is ahead of the number already heeded. A value
                // above 1 means thresholds were skipped.
                int deltaHeedness = j - _closenessesHeeded.Count;
                float closeness = _closenesses[j];
                // The thresholds are descending, so the first one not reached ends the check for
                // this frame.
                if (dist > closeness) return;
                if (!_closenessesHeeded.Contains(closeness)) {
                    // The dog flees if it has not calmed down from the last growl or if thresholds
                    // were skipped. Otherwise it growls at this one.
                    if (deltaHeedness > 1 || !_isCalm) {
                        Flee();
                    }
                    else {
                        HeedCloseness(closeness);                    
                    }
                }
            }
        }

        private void HeedCloseness(float closeness)
        {
            _closenessesHeeded.Add(closeness);
            // Runs from 0.25 to 1 for four thresholds. With two heeded, 2 / 4 gives 0.5.
            float severity = (float)_closenessesHeeded.Count / (float)_closenesses.Length;
            Growl(severity);

            // Killing before restarting lets each new growl begin a full calm-down period instead
            // of ending early on an older timer.
            Routines.Kill(_calmTag);
            Timing.RunCoroutine(CalmDownRoutine(), _calmTag);
        }

        public override void OnReset() {
            _closenessesHeeded = new List<float>();
            _canBeGotten = true;
            _isCalm = true;

            Routines.Kill(_calmTag);
            Routines.Kill(_growlTag);
            Routines.Kill(_moveTag);
            
            // Fades the dog back in after a flee. It uses _moveTag, so a later Kill on that tag
            // also stops the fade.
            _renderer.DOFade(1f, 1f).SetId(_moveTag);

            base.OnReset();
        }

        private void Growl(float severity)
        {
            // Shake strength grows with severity, up to 0.3 world units at severity 1.
            _dot.DOShakePosition(_baseGrowlTime, severity * 0.3f, 10, 90, false, true).SetEase(Ease.OutCubic).SetId(_growlTag);

            // Random.Range with int bounds excludes the upper value, so this picks angryBark1 to
            // angryBark3. Only the last threshold (severity 1) uses angryBark4.
            string sound = "angryBark" + Random.Range(1, 4);
            if (severity == 1f) sound = "angryBark4";
            SoundLibrary.instance.PlaySound(new SoundParams(sound, 0.05f, .25f));
        }

        private void Flee()
        {
            _hasFleed = true;

            // Stops the growl shake and calm timer, then the wander, before the run-off tween
            // starts on the freed _moveTag.
            Routines.Kill(_growlTag);
            Routines.Kill(_calmTag);
            
            Routines.Kill(_moveTag); //freeze walking around
            _canBeGotten = false;
            
            SoundLibrary.instance.PlaySound(new SoundParams("dog_flee", 0.1f, .25f));

            // Sets the target one half-width past the right edge of the camera, at a random height
            // inside the view, so the dog leaves the screen.
            Vector3 fleePosition = new Vector3(_camBounds.max.x + _camBounds.extents.x, Random.Range(_camBounds.min.y, _camBounds.max.y), _dot.position.z);
            RunTo(fleePosition, 4f);
            // The fade shares _moveTag with the run tween, so OnReset's Kill stops both before the
            // fade-in.
            _renderer.DOFade(0f, 0.75f).SetId(_moveTag);
        }
    }
}
