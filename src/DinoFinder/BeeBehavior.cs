/*
 * A bee flies to a number of random points inside the given x and y ranges, wobbling its child
 * sprite, then flies off one side and destroys itself. Init starts a buzz sound and four MEC
 * coroutines under a single tag. OnEveryFrame turns how far the bee moved since the last frame
 * into the buzz's pitch and volume. Tapping stops everything under the tag, flashes the bee red
 * with a punch-scale and doubles the pitch range. It then restarts the routines with zero stops,
 * so the bee heads straight offscreen. The bee is tappable through an added collider only while
 * the bee-hit goal is incomplete.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using MEC;
using UnityEngine;

namespace DinoFinder
{
    public class BeeBehavior : KTBehavior {
        
        private string _tag;
        private MinMax _xRange, _yRange;

        [HideInInspector]public Transform _sprite;
        [HideInInspector]public SpriteRenderer _spriteRen;
        private int _stops;

        private float _wobble = 0.05f;

        private Vector3 _prevPos;
        
        private MinMax _magRange = new MinMax(0f, 10f);
        private MinMax _pitchRange = new MinMax(1f, 3f);
        private MinMax _volumeRange = new MinMax(0f, 1f);
        private PlayingSound _buzz;
        public void Init(int stops, MinMax xRange, MinMax yRange){
            _tag = Routines.GetTag(this, "bee");
            _xRange = xRange;
            _yRange = yRange;
            _stops = stops;
            _sprite = transform.Find("Bee");
            _spriteRen = _sprite.GetComponent<SpriteRenderer>();
            _prevPos = transform.position;
            // The buzz begins at the low end of the pitch and volume ranges, and OnEveryFrame
            // raises them.
            _buzz = SingletonKTBehavior<SoundLibrary>.instance.PlaySound(new SoundParams(_pitchRange._min, _volumeRange._min, "BuzzBuzz", -1, false));
            StartRoutine();
            
            // In Unity, adding a BoxCollider2D to an object that has a SpriteRenderer sizes the
            // collider to the sprite.
            if(!SingletonMonoBehavior<Goals>.instance.FindGoal(DBKey.GOAL_DF_BEE_HIT).IsComplete()){ _spriteRen.gameObject.AddComponent<BoxCollider2D>(); }
        }

        private void StartRoutine(){
            Timing.RunCoroutine(BeABee(), _tag);
            Timing.RunCoroutine(BeeHoverX(), _tag);
            Timing.RunCoroutine(BeeHoverY(), _tag);
            Timing.RunCoroutine(TimeUtils.DoUpdate(OnEveryFrame, this), _tag);
        }

        public void OnTapped(){
            // Stops the coroutines and tweens started under _tag before new ones replace them.
            Routines.Kill(_tag);
            _sprite.DOPunchScale(Vector3.one * 0.3f, 4f).SetEase(Ease.OutCubic).SetId(_tag);
            _spriteRen.DOColor(Color.red, 0.25f).SetId(_tag);
            // With zero stops, BeABee skips its loop and goes straight to the offscreen leg.
            _stops = 0;
            // A pitch range of 1–3 becomes 2–6, and each further tap doubles it again.
            _pitchRange = new MinMax(_pitchRange._min * 2, _pitchRange._max * 2);
            StartRoutine();
        }

        public override void OnDestroy(){
            if(_buzz != null){ _buzz.Kill(); }
            base.OnDestroy();
        }

        public void OnEveryFrame(){
            // This is the distance moved this frame times deltaTime times 1000, so moving 0.1
            // units with deltaTime 0.016 scores 1.6 before it is mapped through _magRange and
            // clamped to 0–1.
            float moveScore = Mathf.Abs((_prevPos - transform.position).magnitude) * Time.deltaTime * 1000f;
            moveScore = Mathf.Clamp01(_magRange.PercentIn(moveScore));
            float p = _pitchRange.GetLerped(moveScore);
            float v = _volumeRange.GetLerped(moveScore);
            // Lerping by 0.1 from the current value moves the sound 10% of the way toward the
            // target each frame, which smooths sudden changes.
            _buzz.SetPitch(Mathf.Lerp(_buzz._soundParams._pitch, p, 0.1f));
            _buzz.SetVolume(Mathf.Lerp(_buzz._soundParams._volume, v, 0.1f));
            _prevPos = transform.position;
        }

        public IEnumerator<float> BeeHoverX(){
            while(true){
                // Each tween lasts exactly as long as the wait, so a new offset within ±0.05 local
                // units starts as the previous one ends.
                float time = UnityEngine.Random.Range(0.5f, 1);
                _sprite.DOLocalMoveX(UnityEngine.Random.Range( - _wobble, _wobble), time).SetEase(Ease.InOutCubic).SetId(_tag);
                yield return Timing.WaitForSeconds(time);
            }
        }

        /// <summary>
        /// Same as the x wobble, run independently so the two axes drift out of step.
        /// </summary>
        public IEnumerator<float> BeeHoverY(){
            while(true){
                float time = UnityEngine.Random.Range(0.5f, 1);
                _sprite.DOLocalMoveY(UnityEngine.Random.Range( - _wobble, _wobble), time).SetEase(Ease.InOutCubic).SetId(_tag);
                yield return Timing.WaitForSeconds(time);
            }
        }
        
        private IEnumerator<float> BeABee(){
            for(int i = 0; i < _stops; i++){
                Vector3 dest = new Vector3(_xRange.GetRandom(false, false), _yRange.GetRandom(false, false), transform.position.z);
                // The sprite is flipped when heading right.
                _spriteRen.flipX = dest.x > transform.position.x;
                float time = UnityEngine.Random.Range(0.5f, 4);
                float wait = UnityEngine.Random.Range(0,2f);
                transform.DOMove(dest, time).SetEase(Ease.InOutBack).SetId(_tag);
                // Waits for the move to finish plus a random 0–2 s pause.
                yield return Timing.WaitForSeconds(time + wait);
            }
            Vector3 offscreen = new Vector3(0f,0f, transform.position.z);
            // The exit point is 0.5 units past either end of the x range, picked at random.
            offscreen.x = UnityEngine.Random.value > 0.5 ? _xRange._max + 0.5f : _xRange._min - 0.5f;
            offscreen.y = _yRange.GetRandom(false, false);
            float offTime = UnityEngine.Random.Range(2f, 4f);

            _spriteRen.flipX = offscreen.x > transform.position.x;
            transform.DOMove(offscreen, offTime).SetEase(Ease.InBack).SetId(_tag);
            yield return Timing.WaitForSeconds(offTime);
            // Destroying the object runs OnDestroy, which stops the buzz.
            Destroy(gameObject);
        }
    }
}
