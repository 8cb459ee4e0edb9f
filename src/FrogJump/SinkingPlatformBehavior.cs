/*
 * Runs a platform that bobs on the water and, after a frog lands, may sink, removing its colliders
 * and reporting to FJGameController. Init must be called first: it finds the splash particles and
 * water mask, records the rest height that both bob and sink are measured from, and starts Float.
 * OnFrogLanded ends the bobbing and rolls the sink chance. Sink then runs a two-half timeline of
 * drop, shake, fade and teardown. Tweens and coroutines carry per-instance tags so Routines.Kill
 * can stop each group on its own.
 */
using System.Collections.Generic;
using DG.Tweening;
using MEC;
using UnityEngine;

namespace FrogJump
{
    public class SinkingPlatformBehavior : PlatformBehavior
    {
        private Transform _waterMask;
        private float _sinkTime;
        private float _sinkDist;
        private LoopingSprite _platformLooper;
        private LoopingSprite _maskLooper;

        private string _sinkingTag;
        private string _floatingTag;
        private float _floatDist = 0.02f;
        private float _floatTime = 3f;
        /// <summary>
        /// Sign of the next bob: 1 moves toward the upper target, -1 toward the lower.
        /// </summary>
        private float _floatDir = 1f; // Up vs down
        private float _startY;
        /// <summary>
        /// Compared with Random.value below it, so roughly one landing in five starts a sink.
        /// </summary>
        private float _sinkingPlatformChance = 0.2f;
        private ParticleSystem _frontSplash;
        private ParticleSystem _backSplash;
        private SoundParams p;

        /// <summary>
        /// Toggles emission on both splash systems; Play is only called when turning on, so turning
        /// off leaves particles already emitted to finish.
        /// </summary>
        private void TurnParticles(bool isOn) 
        {
            var particleEmission = _frontSplash.emission;
            particleEmission.enabled = isOn;

            var particleBackEmission = _backSplash.emission;
            particleBackEmission.enabled = isOn;


            if(isOn)
            {
                _frontSplash.Play();
                _backSplash.Play();
            }
        }

        public void Init(int ndx, float sinkTime, float sinkDist)
        {
            _frontSplash = transform.Find("FrontSplash").GetComponent<ParticleSystem>();
            _backSplash = transform.Find("BackSplash").GetComponent<ParticleSystem>();
            TurnParticles(false);

            _floatingTag = Routines.GetTag(this, "sinkflo");
            _sinkingTag = Routines.GetTag(this, "sinkplat");

            base.Init(ndx);

            _sinkDist = sinkDist;
            _sinkTime = sinkTime;
            // Rest height of the sprite: Float moves 0.02 above and below it, and Sink drops
            // _sinkDist below it.
            _startY = _sprite.transform.localPosition.y;

            _waterMask = transform.Find("WaterMask");
            _maskLooper = _waterMask.GetComponent<LoopingSprite>();
            _maskLooper.Init();

            _platformLooper = _sprite.transform.GetComponent<LoopingSprite>();

            // Platform sprites without a LoopingSprite are allowed; every later looper use checks
            // for null.
            if(_platformLooper != null) // If looping
            {
                _platformLooper.Init();
            }

            Timing.RunCoroutine(Float(), _floatingTag);
        }

        /// <summary>
        /// Waits 3 seconds, starts a 3 second tween, then flips direction, so each tween runs
        /// during the next wait. The sprite glides continuously between _startY + 0.02 and _startY
        /// - 0.02, moving up first.
        /// </summary>
        public IEnumerator<float> Float()
        {
            while(true)
            {
                yield return Timing.WaitForSeconds(_floatTime);
                _sprite.transform.DOLocalMoveY(_startY + (_floatDist * _floatDir), _floatTime)
                            .SetEase(Ease.InOutCubic)
                            .SetId(_floatingTag);
                _floatDir *= -1;
            }
        }
        
        public override void UpdateForFrogPosition(bool enabled) 
        {
            // Once sunk, the base update is skipped entirely.
            if(_isSunken) 
                return;

            base.UpdateForFrogPosition(enabled);
        }

        public override void OnFrogLanded()
        {
            // Stops the bob on every landing, before the sink roll and even when already sinking.
            Routines.Kill(_floatingTag);

            base.OnFrogLanded();

            // A platform that is already sinking never starts a second Sink.
            if(_isSinking) 
                return;

            if(Random.value < _sinkingPlatformChance)
                Timing.RunCoroutine(Sink(), _sinkingTag);
        }

        private IEnumerator<float> Sink()
        {
            // Integer Range excludes 5, so this picks one of sink1 to sink4; the same clip plays
            // again at the halfway mark.
            int randSound = Random.Range(1,5);
            SingletonKTBehavior<SoundLibrary>.instance.PlaySound("sink" + randSound, 0.1f);

            TurnParticles(true);

            // First half: the sprite drops _sinkDist below rest while the water animations speed
            // up by 2 to 4 times. Example: with _sinkTime 2, the drop lasts 1 second.
            _sprite.transform.DOLocalMoveY(_startY - _sinkDist, _sinkTime * 0.5f)
                         .SetEase(Ease.OutQuint)
                         .SetId(_sinkingTag);
            _isSinking = true;

            if(_platformLooper != null) // If looping
            {
                _platformLooper._fps *= Random.Range(2f, 4f);
            }

            _waterMask.GetComponent<LoopingSprite>()._fps *= Random.Range(2f, 4f);

            yield return Timing.WaitForSeconds(_sinkTime * 0.5f);

            // Second half: the shake lasts the full _sinkTime, so it outlives this coroutine by
            // half, while the sprite fades out over the remaining half.
            _waterMask.DOShakePosition(_sinkTime, new Vector3(1f, 1f, 0f) * 0.01f, 10, 90, false, true)
                .SetEase(Ease.OutCubic)
                .SetId(_sinkingTag);

            _sprite.DOFade(0f, _sinkTime * 0.5f).SetId(_sinkingTag);


            SingletonKTBehavior<SoundLibrary>.instance.PlaySound("sink" + randSound, 0.1f);

            yield return Timing.WaitForSeconds(_sinkTime * 0.5f);

            if(_platformLooper != null) // If looping
            {
                _platformLooper.Stop();
            }

            _maskLooper.Stop();
            // From here the platform has no active colliders, and the water mask fades over 0.5
            // seconds before the splashes stop.
            _stickPointCollider.enabled = false;
            _collider.enabled = false;
            _isSunken = true;

            _waterMask.GetComponent<SpriteRenderer>()
                            .DOFade(0f, 0.5f)
                            .SetId(_sinkingTag)
                            .OnComplete(() => {
                                TurnParticles(false);
                            });

            // If a Frog object is still parented under Platform, the controller is told about the
            // fall before PlatformSank is reported.
            if(transform.Find("Platform").Find("Frog"))
            {
                print("FELL OFF");
                SingletonKTBehavior<FJGameController>.instance.FellOffSinkingPlatform();
            }

            SingletonKTBehavior<FJGameController>.instance.PlatformSank(this);
        }
    }
}
