using System.Collections.Generic;
using DG.Tweening;
using Ixnenex;
using MEC;
using UnityEngine;

namespace FrogJump
{
    /// <summary>
    /// The frog's body: jumps with the physics body, lands on pads, eats flies, swims back to the
    /// next pad after falling in, and ends the mission in the reward's zone or past the reward.
    /// Messages from the frog reach the game through FJGameController.
    /// </summary>
    public class FrogBehavior : SingletonKTBehavior<FrogBehavior>
    {
        /// <summary>
        /// Jump velocity per unit of jump. About sqrt(g / 0.7), so a recovery jump from
        /// FJGameModel.GetNextPlatformJump (35% of the gap across, 1 up) lands on its pad.
        /// </summary>
        public float _jumpForce = 3.75f;
        public float _swimTime = 1f;
        public float _sillyIdleTime = 8f;

        [HideInInspector]
        public FrogLocationState _locationState;
        [HideInInspector]
        public Rigidbody2D _body;

        Animator _animator;
        JumperPathView _path;
        Transform _home;
        Vector2 _lastJump;
        float _idleTime;
        string _tag;

        public void Init()
        {
            _tag = Routines.GetTag(this, "frog");
            _body = GetComponent<Rigidbody2D>();
            _animator = GetComponent<Animator>();
            _path = GetComponentInChildren<JumperPathView>();
            _path.Init(_body);
            _path.Show(false);
            _home = transform.parent;
            _locationState = FrogLocationState.STARTING;
            Hold();
        }

        public void UpdateFrog()
        {
            if (_locationState == FrogLocationState.FINISHED)
                return;

            if (_locationState == FrogLocationState.AIRBORNE && _body.velocity.y < 0)
            {
                // Falling: pads under the frog may hold it again.
                FJGameModel.instance._forcePlatformsOffForFrogJump = false;
                if (transform.position.y < FJVO.instance._floorMarker.position.y)
                    Swim();
            }

            if (FJGameModel.instance.AutoFailed(transform.position))
            {
                Finish(false);
                return;
            }

            // One silly idle per level, after sitting on a pad for a while.
            bool idle = _locationState == FrogLocationState.PLATFORM && !FrogSwipeInput.instance.GetIsDragging();
            _idleTime = idle ? _idleTime + Time.deltaTime : 0;
            if (_idleTime > _sillyIdleTime && FJGameModel.instance.ConsumeSillyIdle())
            {
                Animate(FrogAnimState.IDLING);
                Goals.instance.Consume(DBKey.GOAL_FJ_SAW_DANCE, 1);
            }
        }

        public void ShowJumpPath(bool show)
        {
            if (!show)
            {
                _path.Show(false);
                return;
            }
            float a = FrogSwipeInput.instance.GetDragAngle() * Mathf.Deg2Rad;
            Vector2 jump = new Vector2(Mathf.Cos(a), Mathf.Sin(a)) * FrogSwipeInput.instance.GetJumpPower();
            _path.Show(true, transform.position, jump * _jumpForce);
        }

        public void DoJump(Vector2 jump)
        {
            // Swimming back is automatic.
            if (_locationState == FrogLocationState.POND || _locationState == FrogLocationState.FINISHED)
                return;
            FJGameController.instance.BeforeFrogJump();
            Jump(jump);
        }

        void Jump(Vector2 jump)
        {
            _lastJump = jump;
            transform.SetParent(_home);
            _locationState = FrogLocationState.AIRBORNE;
            _body.isKinematic = false;
            _body.velocity = jump * _jumpForce;
            Animate(FrogAnimState.UPJUMP);
        }

        public void SunkWithPlatform()
        {
            Swim();
        }

        void Swim()
        {
            transform.SetParent(_home);
            _locationState = FrogLocationState.POND;
            Hold();
            Animate(FrogAnimState.SWIMMING);
            Timing.RunCoroutine(SwimRoutine(), _tag);
        }

        IEnumerator<float> SwimRoutine()
        {
            yield return Timing.WaitForSeconds(_swimTime);
            FJGameController.instance.OnFrogRecover();
            Jump(FJGameModel.instance.GetNextPlatformJump(_lastJump, transform.position));
        }

        void OnCollisionEnter2D(Collision2D c)
        {
            Touched(c.collider);
        }

        void OnTriggerEnter2D(Collider2D c)
        {
            Touched(c);
        }

        void Touched(Collider2D c)
        {
            if (_locationState == FrogLocationState.FINISHED)
                return;

            FlyBehavior fly = c.GetComponent<FlyBehavior>();
            PlatformBehavior platform = c.GetComponentInParent<PlatformBehavior>();
            if (fly != null)
            {
                FJGameController.instance.OnEatFly(fly);
            }
            else if (c.name.ToLower().Contains("zone"))
            {
                Finish(true);
            }
            else if (platform != null && _locationState == FrogLocationState.AIRBORNE)
            {
                Hold();
                // Scored while still airborne, so the jump's multiplier counts.
                FJGameController.instance.OnLandedOnPlatform(platform);
                _locationState = platform._isStatic ? FrogLocationState.STARTING : FrogLocationState.PLATFORM;
                Animate(FrogAnimState.LANDING);
            }
        }

        void Finish(bool won)
        {
            _locationState = FrogLocationState.FINISHED;
            Hold();
            if (won)
                transform.DOMove(FJGameModel.instance._winZonePosition, 0.5f).SetEase(Ease.OutCubic).SetId(_tag);
            FJGameController.instance.OnFinishMission(won);
        }

        /// <summary>
        /// Kinematic while standing, swimming or finished, so the frog moves with its pad.
        /// </summary>
        void Hold()
        {
            _body.velocity = Vector2.zero;
            _body.isKinematic = true;
        }

        void Animate(FrogAnimState state)
        {
            _animator.SetInteger("state", (int)state);
        }
    }
}
