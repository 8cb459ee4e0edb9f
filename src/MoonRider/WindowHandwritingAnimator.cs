/*
 * Plays hand-drawn writing frame by frame on a UI Image, and WritingSet pairs it with a fading
 * fog. The animator maps a 0-to-1 position onto a frame index and resizes the rect to that frame
 * at the scale fixed by Init. WritingSet finds both pieces under a named parent and runs
 * coroutines that step the position over time. Its tweens and waits share one tag so they can be
 * killed together.
 */
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using MEC;
using UnityEngine;
using UnityEngine.UI;
using static MEC.Timing;
using static Routines;

namespace MoonRider
{
    public class WindowHandwritingAnimator : KTBehavior
    {
        public Sprite[] _frames;
        Image _renderer;
        float _sizeMult;
        RectTransform _rt;
        public bool _loop;
        public float _speedMult = 1f;
        
        public void Init()
        {
            _renderer = GetComponent<Image>();
            _rt = GetComponent<RectTransform>();
            // Ratio of on-screen width to the starting sprite's pixel width, reused so every frame
            // keeps the same scale. For example, a 200-unit rect on a 100-pixel sprite gives 2.
            _sizeMult = _rt.sizeDelta.x / GetComponent<Image>().sprite.rect.width;
            var li = _frames.ToList();
            // Non-looping writing gets an empty first frame, so position 0 shows nothing.
            if (!_loop)
            {
                li.Insert(0, null);
                _frames = li.ToArray();
            }
            GoToPosition(0f);
        }

        public void GoToPosition(float destination)
        {
            var length = _frames.Length - 1;
            // Multiplies the position by the last index and rounds down. With 11 frames, 0.5 gives
            // frame 5, and only position 1 reaches frame 10.
            var targetFrame = Mathf.FloorToInt((length) * destination);
            _renderer.sprite = _frames[targetFrame];
            if (_renderer.sprite == null)
            {
                // An empty frame collapses the rect to zero size instead of leaving the previous
                // frame's size.
                _rt.sizeDelta = Vector2.zero;
                return;
            }
            _rt.sizeDelta = new Vector2(_renderer.sprite.rect.width, _renderer.sprite.rect.height) * _sizeMult;
        }
    }

    [System.Serializable]
    public class WritingSet
    {
        public WindowHandwritingAnimator _animator;
        public CanvasGroup _fog;
        public string _tag;
        
        public WritingSet(string parentName, string writingName, float fogAlphaMult = 1.2f)
        {
            var parent = GameObject.Find(parentName).transform;
            
            _fog = parent.Find("Fog").GetComponent<CanvasGroup>();
            _fog.alpha = 0f;
            
            foreach (Transform child in _fog.transform)
            {
                var image = child.GetComponent<Image>();
                var color = image.color;
                // Each fog child's alpha is scaled, by 1.2 unless another value is given, before
                // the group as a whole is faded in.
                color.a *= fogAlphaMult;
                image.color = color;
            }
            
            _animator = parent.transform.Find(writingName).GetComponent<WindowHandwritingAnimator>();
            _animator.Init();
            _animator.gameObject.SetActive(false);
            _tag = GetTag(_animator, "writing");
        }

        /// <summary>
        /// Kills the set's tweens, fades the fog out over 0.5 s, then rewinds and hides the
        /// animator.
        /// </summary>
        public IEnumerator<float> StopWritingRoutine()
        {
            DOTween.Kill(_tag);
            _fog.DOFade(0f, .5f).SetId(_tag);
            yield return WaitForSeconds(.5f);
            _animator.GoToPosition(0f);
            _animator.gameObject.SetActive(false);
        }

        public void SetAnimator(bool active)
        {
            _animator.GoToPosition(0f);
        }

        /// <summary>
        /// Steps frames like ShowWritingRoutine but with no fog and no half-second lead-in, and it
        /// moves the frame before each wait.
        /// </summary>
        public IEnumerator<float> ShowWritingImmediately(float speed)
        {
            _animator.gameObject.SetActive(true);
            var timePerFrame = speed * .01f;
            // Time per frame multiplied by the frame count, divided by _speedMult. For example,
            // speed 5 gives 0.05 s per frame, so 20 frames at a speed multiplier of 2 take 0.5 s.
            var time = timePerFrame * _animator._frames.Length * (1f / _animator._speedMult);
            var counter = 0f;
            _animator.GoToPosition(0f);
            while (counter < time)
            {
                _animator.GoToPosition(counter / time);
                yield return WaitForSeconds(timePerFrame);
                counter += timePerFrame;
            }
            _animator.GoToPosition(1f);
            if (_animator._loop)
            {
                // A looping animator restarts by running this routine again, under the tag, inside
                // the current one, so it continues until the tag is killed.
                yield return WaitUntilDone(ShowWritingImmediately(speed), _tag);
            } 
        }

        public IEnumerator<float> ShowWritingRoutine(float speed)
        {
            DOTween.Kill(_tag);
            _animator.gameObject.SetActive(true);
            var timePerFrame = speed * .01f;
            var time = timePerFrame * _animator._frames.Length * (1f / _animator._speedMult);
            var counter = 0f;
            _animator.GoToPosition(0f);
            
            // The fog restarts from zero and fades in over 2 s, while the writing begins after 0.5
            // s.
            _fog.alpha = 0f;
            _fog.DOFade(1f, 2f).SetId(_tag);
            
            yield return WaitForSeconds(.5f);
            while (counter < time)
            {
                yield return WaitForSeconds(timePerFrame);
                counter += timePerFrame;
                _animator.GoToPosition(counter/time);
            }
            _animator.GoToPosition(1f);
            if (_animator._loop)
            {
                yield return WaitUntilDone(ShowWritingRoutine(speed));   
            }
        }

        public void OnDestroy()
        {
            // Kills everything running under the set's tag.
            Kill(_tag);
        }
    }
}
