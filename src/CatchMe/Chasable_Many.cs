/*
 * A swarm level. On the first touch the dot splits into 80 coloured copies that scatter across the
 * screen. Touching any copy restarts the level. Active_Update spawns the copies on its first call.
 * On later calls it checks each copy's distance to the finger and passes the dot's distance to a
 * ChasableIdleMany behaviour. OnReset pulls the copies back to the start point and destroys them,
 * returns the dot, and tells the idle behaviour the player is infinitely far away. CleanUp
 * destroys any copies still listed.
 */
using DG.Tweening;
using MEC;
using System.Collections.Generic;
using UnityEngine;

namespace CatchMe
{
    public class Chasable_Many : Chasable_Debug, Chasable
    {
        private List<GameObject> _drones;
        private Vector3 _startPos;
        private float _startRot;
        private Vector3 _lastFingerPosition;

        private int _numDrones = 80;

        /// <summary>
        /// This limit is compared with a squared distance, so targets must be at least about 1.73
        /// units (√3) from the finger.
        /// </summary>
        private float _distFromStartRequired = 3f;

        private ChasableIdleMany _idleBeh;

        private Vector3 GetRandomManyPos()
        {
            Vector3 v = Vector3.zero;
            // Targets fall within the middle 90% of the view on each axis, away from the edges.
            v.x = Mathf.Lerp(_camBounds.min.x, _camBounds.max.x, Random.Range(0.05f, .95f));
            v.y = Mathf.Lerp(_camBounds.min.y, _camBounds.max.y, Random.Range(0.05f, .95f));

            float sqrMag = Mathf.Abs(Vector3.SqrMagnitude(v - _lastFingerPosition));
            // Retries recursively until a point clears the finger distance.
            if (sqrMag < _distFromStartRequired) return GetRandomManyPos();
            return v;
        }

        private float GetRandomRot()
        {
            // Gives a random angle from −360 to 360 degrees.
            return Random.value * 720 - 360;
        }

        private void FanOut(Transform g)
        {
            Vector3 rand = GetRandomManyPos();
            // Each copy has its own random duration of 0 to 1 s, and its move and turn share it so
            // they finish together.
            float dur = Random.value;
            g.DOMove(rand, dur).SetEase(Ease.OutQuad);
            g.DORotate(new Vector3(0, 0, GetRandomRot()), dur).SetEase(Ease.OutCubic);
        }

        public override void CleanUp()
        {
            if (_drones != null)
            {
                for (int i = _drones.Count - 1; i >= 0; i--)
                {
                    Destroy(_drones[i]);
                }
            }

            base.CleanUp();
        }
        
        private void FanIn(Transform g)
        {
            // The copy is destroyed only when its return tween completes.
            g.DOMove(_startPos, .25f).SetEase(Ease.InQuad).OnComplete(delegate ()
            {
                KillDrone(g);
            });
        }

        private void KillDrone(Transform d)
        {
            Destroy(d.gameObject);
        }

        public override void Active_Update(Vector2 position)
        {
            // Set first, so the scatter targets below keep away from the current finger position.
            _lastFingerPosition = (Vector3)CameraUtils.MouseClickToWorldPos(position);

            // The swarm is built only on the first active update after a reset.
            if (_updates == 0)
            {
                _startRot = transform.eulerAngles.z;
                _drones = new List<GameObject>();
                for (int i = 0; i < _numDrones; i++)
                {
                    // Each copy clones the dot's renderer object, then is placed on the dot and
                    // scattered.
                    GameObject newDrone = Instantiate(_renderer.gameObject);

                    var rend = newDrone.GetComponent<SpriteRenderer>();
                    rend.color = ColorUtils.Random(0f, 1f) * 1.5f;
                    newDrone.name = "Drone_" + i.ToString();
                    newDrone.transform.position = _dot.position;
                    FanOut(newDrone.transform);
                    _drones.Add(newDrone);
                }
                float dur = Random.value;
                _dot.DOMove(GetRandomManyPos(), dur).SetEase(Ease.OutCubic);
                _dot.DORotate(new Vector3(0, 0, GetRandomRot()), dur).SetEase(Ease.OutCubic);
            }
            else
            {
                foreach (var drone in _drones)
                {
                    float dist = Mathf.Abs(Vector3.SqrMagnitude(drone.transform.position - _lastFingerPosition));
                    // A squared distance below 0.1 means a copy within about 0.32 units of the
                    // finger, which restarts the level.
                    if (dist < .1f)
                    {
                        CMController.instance.OnForceResetLevel();
                        return;
                    }
                }

                // The dot's distance uses Input.mousePosition directly rather than the position
                // argument.
                Vector2 worldPos = CameraUtils.MouseClickToWorldPos(Input.mousePosition);
                Vector2 delta = (Vector2)transform.position - worldPos;

                _idleBeh.OnPlayerDistance(Vector2.SqrMagnitude(delta));
            }

            _updates++;
        }
        public override void Inactive_Update() { }

        public override void OnReset()
        {
            // Zeroing the counter makes the next touch build a new swarm.
            _updates = 0;
            if (_drones != null)
            {
                foreach (var drone in _drones)
                {
                    FanIn(drone.transform);
                }

                // The dot returns within 0 to 0.2 s, faster than the copies' 0.25 s.
                float dur = Random.value * 0.2f;
                _dot.DOMove(_startPos, dur).SetEase(Ease.InCubic);
                _dot.DORotate(new Vector3(0, 0, _startRot), dur).SetEase(Ease.InCubic);
            }

            if (_idleBeh != null)
            {
                _idleBeh.OnPlayerDistance(Mathf.Infinity);
            }
        }


        public override void OnStartLevel()
        {
            base.OnStartLevel();

            // Recorded after the base call. Copies return to this point on reset.
            _startPos = _dot.position;
            _idleBeh = _dot.GetComponent<ChasableIdleMany>();
            _idleBeh.Init();
        }
    }
}
