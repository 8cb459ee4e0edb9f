/*
 * Makes a thermometer overlay track the main thermometer's shake and then burst apart. Init
 * records where both start and runs OnEveryFrame each frame. Until Explode is called, the overlay
 * copies the view's displacement. After Explode, each child piece is tweened away while
 * OnEveryFrame keeps jolting the pieces with a fading share of that displacement.
 */
using System;
using DG.Tweening;
using MEC;
using UnityEngine;
using UnityEngine.UI;

namespace DinoFinder
{
    public class ThermometerExploder : SingletonKTBehavior<ThermometerExploder>
    {
        private bool _canFollow;
        /// <summary>
        /// Scales the post-explosion jolt and drops by 0.75 per second, so it reaches zero after
        /// about 1.33 seconds; from then on OnEveryFrame does nothing.
        /// </summary>
        private float _vibePower = 1;
        private RectTransform _original;
        private string _tag;
        private Vector2 _originalPosition;
        private RectTransform _rt;
        private Vector2 _rtPosition;

        public void Init()
        {
            _tag = Routines.GetTag(this, "thex");
            _original = SingletonKTBehavior<ThermometerView>.instance.gameObject.GetComponent<RectTransform>();
            _originalPosition = _original.anchoredPosition;
            _rt = GetComponent<RectTransform>();
            _rtPosition = _rt.anchoredPosition;
            _canFollow = true;
            Timing.RunCoroutine(TimeUtils.DoUpdate(OnEveryFrame, this), _tag);
        }
        
        public void OnEveryFrame()
        {
            if (_original == null) return;
            if (_vibePower <= 0) return;
            Vector2 diff = _original.anchoredPosition - _originalPosition;
            // After Explode the offset is added to every child each frame rather than set, so the
            // pieces drift by the scaled shake.
            if (_canFollow == false)
            {
                diff *= _vibePower;
                foreach (RectTransform child in _rt)
                {
                    child.anchoredPosition += diff;
                }

                _vibePower -= Time.deltaTime * 0.75f;
                return;
            }

            _rt.anchoredPosition = _rtPosition + diff;
        }
        
        public void Explode()
        {
            _canFollow = false;
            SingletonKTBehavior<SoundLibrary>.instance.PlaySound(new SoundParams("Shatter", 0.1f, 1f, 1));
            foreach (RectTransform child in _rt)
            {
                // init data:
                float direction = child.name == "L" ? 1 : -1;
                // Children named L slide left by up to 60 units and the rest slide right; the spin
                // sign is chosen separately at random, up to 40 degrees.
                float randomDirection = UnityEngine.Random.value > 0.5f ? 1 : -1;
                // start tween:
                child.DOAnchorPos(child.anchoredPosition - (UnityEngine.Random.value * direction * 60 * new Vector2(1, 0f)), 3f).SetEase(Ease.OutQuad).SetId(_tag);
                child.DORotate(new Vector3(0, 0, 1f) * UnityEngine.Random.value * 40 * randomDirection, 2f).SetEase(Ease.OutQuad).SetId(_tag);
                // The fade starts at the 2 second mark, so pieces vanish as the rotation ends;
                // every tween carries _tag as its id.
                child.GetComponent<Image>().DOColor(new Color(0, 0, 0, 0), 1f).SetDelay(2f).SetId(_tag);
            }
        }
    }
}
