/*
 * A physics chip that the player picks up, drops, and that snaps onto a free latch point of the
 * current grid. Init stores the value and colours, builds the tags and starts OnEveryFrame as a
 * per-frame routine. While the chip is loose and not held, each frame either sends it back to its
 * start position if it is off camera, or looks for a free latch point in range and damps its
 * velocity. Once a latch point is chosen, the chip is steered to it every frame until it is almost
 * still, and then LatchRoutine squares its rotation. OnGrab and OnLetGo reverse each other's scale
 * and fade tweens.
 */
using DG.Tweening;
using MEC;
using System.Collections.Generic;
using UnityEngine;

namespace Fundoku {
    public class Grabbable : KTBehavior {
        public bool _isGrabbed;
        public bool _isReadOnly;
        public bool _isLatched;
        public bool _inPlay;

        /// <summary>
        /// Compared against squared distances, so the capture radius is about 0.122 units, the
        /// square root of .015.
        /// </summary>
        float _sqrDistanceToLatch = .015f;

        [HideInInspector]
        public Rigidbody2D _body;

        [HideInInspector]
        public LatchPoint _latchPoint;

        [HideInInspector]
        public int _value;

        [HideInInspector]
        public Collider2D _collider;

        [HideInInspector]
        public string _tag;

        string _updateTag;
        SpriteRenderer _sprite;
        Vector3 _startPosition;

        Color _freeColor;
        Color _blinkColor;
        Color _latchedColor;

        string _blinkTag;

        public void Init(int value, Color c) {
            _value = value;
            _collider = GetComponent<Collider2D>();
            _body = GetComponent<Rigidbody2D>();
            _sprite = GetComponent<SpriteRenderer>();
            // The free colour comes from Mutate; the latched colour is 5% toward black and the
            // blink colour is 70% toward white.
            _freeColor = c.Mutate(.2f);
            _latchedColor = Color.Lerp(c, Color.black, .05f);
            _blinkColor = Color.Lerp(c, Color.white, .7f);
            _sprite.color = _freeColor;
            _updateTag = Routines.GetTag(this, "Gr_u");
            _tag = Routines.GetTag(this, "Gr");
            _blinkTag = Routines.GetTag(this, "GBlink");
            // The per-frame loop runs under its own _updateTag. MoveTo, OnLetGo and
            // DealWithLatchPoint kill _tag, so they never stop this loop.
            Timing.RunCoroutine(TimeUtils.DoUpdate(OnEveryFrame, this), _updateTag);
        }

        public void GoToSelectedLayer() {
            SingletonKTBehavior<SUController>.instance.OnWentToSelectedLayer(this);
            // Order 58 draws the chip above chips at order 55, the value every other layer method
            // sets.
            _sprite.sortingOrder = 58;
        }

        public void GoToDroppedLayer() {
            _sprite.sortingOrder = 55;
        }

        public void PutInBowl() {
            _sprite.sortingOrder = 55;
        }

        public void TakeOutOfBowl() {
            _sprite.sortingOrder = 55;
        }

        public void Blink() {
            // Killing the previous blink restarts the cycle instead of running two blink routines
            // that fight over the colour.
            Timing.KillCoroutines(_blinkTag);
            Timing.RunCoroutine(BlinkRoutine(), _blinkTag);
        }

        IEnumerator<float> BlinkRoutine() {
            GoToSelectedLayer();
            // Three flashes, each .25s bright and .25s restored, 1.5s in total. The colour
            // restored depends on whether the chip is latched at that moment.
            for (int i = 0; i < 3; i++) {
                _sprite.color = _blinkColor;
                SingletonKTBehavior<SoundLibrary>.instance.PlaySound(new SoundParams("pointPing", 0, .25f));

                yield return Timing.WaitForSeconds(.25f);
                if (_isLatched) {
                    _sprite.color = _latchedColor;
                } else {
                    _sprite.color = _freeColor;
                }
                yield return Timing.WaitForSeconds(.25f);
            }
        }

        public void SetStartPosition() {
            _startPosition = transform.position;
        }

        public void OnGrab(bool mute = false) {
            GoToSelectedLayer();
            // Setting -1 marks the old latch point as free again; SearchForLatch skips any point
            // whose value is not -1.
            if (_latchPoint != null) _latchPoint._valueLatched = -1;
            // The integer Random.Range excludes its maximum, so this picks one of chipPickUp1 to
            // chipPickUp3.
            int pick = Random.Range(1, 4);
            SoundParams p = new SoundParams("chipPickUp" + pick, .05f, .3f);
            if (!mute) SingletonKTBehavior<SoundLibrary>.instance.PlaySound(p);
            // A kinematic body is not pushed by physics while it is dragged, and
            // AngularVelocityLerp only acts on kinematic bodies.
            _body.bodyType = RigidbodyType2D.Kinematic;
            _latchPoint = null;
            _isGrabbed = true;
            _sprite.color = _freeColor;
            SingletonKTBehavior<SUModel>.instance.OnPickedUpChip(_tag);
            _body.angularVelocity = 0;
            _isLatched = false;
            transform.DOScale(Vector3.one * 1.25f, .25f).SetEase(Ease.OutBack).SetId(_tag);

            _sprite.DOFade(.5f, .25f).SetId(_tag);
        }

        public void OnLetGo() {
            // Stops the grab's scale and fade tweens before the drop tweens start on the same id.
            Routines.Kill(_tag);
            SingletonKTBehavior<SoundLibrary>.instance.PlaySound(new SoundParams("chipDrop", .05f, .3f));
            _isGrabbed = false;
            // The body is still kinematic here, so this spin of 200 to 399 deg/s is damped by
            // AngularVelocityLerp on later frames.
            _body.angularVelocity = Random.Range(200, 400) * MathUtils.RandDirection();
            transform.DOScale(Vector3.one, .25f).SetEase(Ease.InQuad).SetId(_tag);
            _sprite.DOFade(1, .25f).SetId(_tag);
        }

        public void MakeReadOnly() {
            _isReadOnly = true;
            _sprite.color = _latchedColor;
            // With the collider off the chip can't be touched, and OnEveryFrame returns early
            // because _isReadOnly is set.
            GetComponent<Collider2D>().enabled = false;
        }

        public void AngularVelocityLerp(float vel) {
            if (_body.bodyType == RigidbodyType2D.Kinematic) {
                // Moves 15% of the way each call. Starting at 300 with a target of 0, the velocity
                // becomes 255, then 216.75.
                _body.angularVelocity = Mathf.Lerp(_body.angularVelocity, vel, .15f);
            }
        }

        public IEnumerator<float> LatchRoutine() {
            // Static keeps the body still during the .25s rotation; it becomes kinematic again
            // after .3s, once the tween has finished.
            _body.bodyType = RigidbodyType2D.Static;
            Vector3 target = transform.localEulerAngles;
            target.z = MathUtils.RoundTo(target.z, 90);
            _body.transform.DOLocalRotate(target, .25f, RotateMode.Fast).SetEase(Ease.InOutCubic).SetId(_tag);
            SingletonKTBehavior<SoundLibrary>.instance.PlaySound(new SoundParams("chipLatch", .05f, .5f));
            yield return Timing.WaitForSeconds(.3f);
            _body.bodyType = RigidbodyType2D.Kinematic;
        }

        void DealWithLatchPoint() {
            MoveTowards(_latchPoint.transform.position);
            // MoveTowards sets a speed proportional to the remaining distance. At 60 fps, speed
            // only falls below .01 when the chip is within about 0.0012 units (0.01 × 60 / 500).
            if (_body.velocity.magnitude < .01f) {
                _isLatched = true;
                _sprite.color = _latchedColor;
                // Storing the value marks the point as taken, so other chips searching for a latch
                // skip it.
                _latchPoint._valueLatched = _value;
                // Stops any running MoveToRoutine or earlier LatchRoutine on _tag before the new
                // latch starts.
                Timing.KillCoroutines(_tag);
                Timing.RunCoroutine(LatchRoutine(), _tag);
                SingletonKTBehavior<SUController>.instance.OnChipLatched(this);
            }
        }

        void OnEveryFrame() {
            // Once latched, the chip does nothing each frame until OnGrab clears _isLatched.
            if (_body == null || _isLatched || _isReadOnly || !_inPlay) return;

            if (_latchPoint != null) {
                DealWithLatchPoint();
            } else if (!_isGrabbed) {
                if (SingletonKTBehavior<SUModel>.instance.IsOutsideCamera(this)) {
                    MoveTo(_startPosition);
                } else {
                    SearchForLatch();
                    _body.velocity = Vector2.Lerp(_body.velocity, Vector2.zero, .15f);
                }
            }
            // Runs for held chips too, easing any spin back to zero while the body is kinematic.
            AngularVelocityLerp(0);
        }

        public void MoveTo(Vector3 newPos) {
            Routines.Kill(_tag);
            Timing.RunCoroutine(MoveToRoutine(newPos), _tag);            
        }
        
        /// <summary>
        /// The tween waits .5s and then runs for .5s, so it ends exactly when the 1s wait does.
        /// OnGrab(true) makes the body kinematic and silent, and _isGrabbed stops OnEveryFrame from
        /// searching for a latch or recalling the chip during the move.
        /// </summary>
        IEnumerator<float> MoveToRoutine(Vector3 newPos) {
            transform
                .DOMove(newPos, .5f)
                .SetDelay(.5f)
                .SetEase(Ease.OutCubic)
                .SetId(_tag);
            
            OnGrab(true);
            yield return Timing.WaitForSeconds(1);
            OnLetGo();
        }

        public void SearchForLatch() {
            LatchPoint closestPoint = null;
            // Starting at the threshold means only points within range qualify. Using <= lets a
            // later point at an equal distance win the tie.
            float closestDistance = _sqrDistanceToLatch;
            foreach (LatchPoint lp in SingletonKTBehavior<SUModel>.instance._currentGrid._latchPoints) {
                if (lp._valueLatched != -1) continue;
                // Converting to Vector2 drops z, so only the planar offset is measured.
                float dist = Mathf.Abs(Vector2.SqrMagnitude(transform.position - lp.transform.position));
                if (dist <= closestDistance) {
                    closestDistance = dist;
                    closestPoint = lp;
                }
            }

            if (closestPoint != null) {
                SingletonKTBehavior<HandInput>.instance.OnLatched(this);
                _latchPoint = closestPoint;
            }
        }

        public void MoveTowards(Vector3 target) {
            Vector3 dir = (target - transform.position);
            // Velocity is proportional to the offset: an offset of 0.2 with deltaTime 0.016 gives
            // 1.6 units/s.
            _body.velocity = dir * Time.deltaTime * 500;
        }
    }
}
