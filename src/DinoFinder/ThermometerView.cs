/*
 * Drives a thermometer whose mercury height, color, sway and shaking all follow a target percent.
 * SetPercent maps an input through _percentCurve to _targetPercent and a target height, and
 * OnEveryFrame eases the mercury toward that height. Five looping coroutines read _targetPercent
 * to shake the view, vibrate its pieces, sway and recolor the mercury, and beep as the model's
 * seconds run out. Init must run first, since it finds the objects and ranges the routines and
 * SetPercent rely on.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using MEC;
using UnityEngine;
using UnityEngine.UI;

namespace DinoFinder
{
    public class ThermometerView : SingletonKTBehavior<ThermometerView>
    {
        private RectTransform _mercury;
        private Image _mercuryImage;
        private RectTransform _rt;
        /// <summary>
        /// Mercury height range, from 13.5 at zero up to the full-mercury image height.
        /// </summary>
        private MinMax _yRange;
        private MinMax _swayRange;
        private MinMax _swayTime;
        private Vector3[] _piecePositions;
        private RectTransform[] _pieces;
        private float _targetSize;
        private float _vibratePower;
        private Vector3 _startPos;
        private float _targetPercent;
        private string _tag;
        private string _animTag;

        public Gradient _colors;
        public AnimationCurve _colorPower;
        public AnimationCurve _shakePower;
        public AnimationCurve _percentCurve;
        public AnimationCurve _vibrateCurve;

        public AnimationCurve _beepCurve;
        MinMax _beepVolumeRange = new MinMax(0, 0.4f);
        MinMax _beepPitchRange = new MinMax(0.9f, 1.1f);
        private string _updateTag;
        
        /// <summary>
        /// Kills the looping coroutines and calls Routines.Pause on _tag, the id given to the color
        /// and sway tweens.
        /// </summary>
        public void PauseEffects()
        {
            Routines.Kill(_animTag);
            Routines.Pause(_tag);
        }

        public void ResumeEffects()
        {
            // Killing the old routines first means repeated resumes never stack duplicates.
            PauseEffects();
            Timing.RunCoroutine(SwayRoutine(), _animTag);
            Timing.RunCoroutine(ShakeRoutine(), _animTag);
            Timing.RunCoroutine(ColorChangeRoutine(), _animTag);
            Timing.RunCoroutine(VibrateRoutine(), _animTag);
            Timing.RunCoroutine(BeepRoutine(), _animTag);
        }

        /// <summary>
        /// Puts the pieces and the view back at their recorded spots; the shake and vibrate
        /// routines will move them again unless paused.
        /// </summary>
        public void RemoveUglyEffects()
        {
            for (int i = 0; i < _pieces.Length; i++)
            {
                _pieces[i].anchoredPosition = _piecePositions[i];
            }
            transform.localPosition = _startPos;
        }

        public void Init()
        {
            _updateTag = Routines.GetTag(this, "theraup");
            _animTag = Routines.GetTag(this, "theranim");
            _tag = Routines.GetTag(this, "thermom");
            _rt = GetComponent<RectTransform>();
            _mercury = GameObject.Find("Mercury").GetComponent<RectTransform>();
            _mercuryImage = _mercury.GetComponent<Image>();
            _startPos = _rt.localPosition;
            var mercFull = GameObject.Find("MercuryFull").GetComponent<RectTransform>();
            _yRange = new MinMax(13.5f, mercFull.rect.height);
            _swayRange = new MinMax(15, 30f);
            _swayTime = new MinMax(0.5f, 1f);
            // Must come after _yRange is set, because SetPercent returns early while it is null.
            SetPercent(0);
            var pieces = GameObject.Find("ThermometerPieces").GetComponent<RectTransform>();
            _pieces = new RectTransform[pieces.childCount];
            _piecePositions = new Vector3[pieces.childCount];
            for (int i = 0; i < pieces.childCount; i++)
            {
                var rt = pieces.GetChild(i).GetComponent<RectTransform>();
                _pieces[i] = rt;
                _piecePositions[i] = rt.anchoredPosition;
            }

            // Runs after the pieces are recorded, since VibrateRoutine indexes _pieces and
            // _piecePositions.
            ResumeEffects();
            Timing.RunCoroutine(TimeUtils.DoUpdate(OnEveryFrame, this), _updateTag);
        }

        IEnumerator<float> ShakeRoutine()
        {
            while (true)
            {
                float power = _shakePower.Evaluate(_targetPercent);
                Vector3 offset = power * VectorUtils.GetRandomDirections(Vector3.one);
                offset.z = 0;
                transform.localPosition = _startPos + offset;
                // Stronger shake also repeats faster: power 0.5 scales the offset by 0.5 and waits
                // 0.04 seconds.
                yield return Timing.WaitForSeconds(0.08f * (1f - power));
            }
        }

        IEnumerator<float> ColorChangeRoutine()
        {
            while (true)
            {
                float power = _colorPower.Evaluate(_targetPercent);
                float offset = UnityEngine.Random.Range(0.05f, 0.15f);
                if (UnityEngine.Random.value > 0.5f) offset = -offset;
                // The color wanders 0.05 to 0.15 to either side of the target and is clamped to
                // the gradient; a target of 0.9 plus 0.15 reads the gradient at 1.
                float colorLevel = Mathf.Clamp01(offset + _targetPercent);
                Color c = _colors.Evaluate(colorLevel);
                // Power 0.5 gives a 1.5 second blend, and the loop waits that long so one blend
                // finishes before the next begins.
                float changeTime = 3f * (1f - power);
                _mercuryImage.DOColor(c, changeTime).SetId(_tag);
                yield return Timing.WaitForSeconds(changeTime);
            }
        }

        IEnumerator<float> SwayRoutine()
        {
            while (true)
            {
                
                float swayLeftTime = _swayTime.GetRandom();
                // Sway shrinks as the percent rises: at 0.5 the 15 to 30 degree range becomes 7.5
                // to 15, and at 1 the mercury stays upright.
                float swayLeftRot = -_swayRange.GetRandom() * (1f - _targetPercent);
                float swayRightTime = _swayTime.GetRandom();
                float swayRightRot = _swayRange.GetRandom() * (1f - _targetPercent);
                _mercury.DOLocalRotate(new Vector3(0f, 0f, swayLeftRot), swayLeftTime).SetEase(Ease.InOutCubic).SetId(_tag);
                yield return Timing.WaitForSeconds(swayLeftTime);
                _mercury.DOLocalRotate(new Vector3(0f, 0f, swayRightRot), swayRightTime).SetEase(Ease.InOutCubic).SetId(_tag);
                yield return Timing.WaitForSeconds(swayRightTime);
            }
        }

        IEnumerator<float> VibrateRoutine()
        {
            Vector3 dir = new Vector3(1f,1f,0);
            while (true)
            {
                float power = _vibrateCurve.Evaluate(_targetPercent);
                for (int i = 0; i < _pieces.Length; i++)
                {
                    Vector3 offset = power * VectorUtils.GetRandomDirections(dir);
                    offset *= 0.5f;
                    _pieces[i].anchoredPosition = _piecePositions[i] + offset;
                }
                yield return Timing.WaitForSeconds(0.2f * (1f - power));
            }
        }

        private float _lerpMod = 1f;

        public void SetLerpMod(float newMod)
        {
            _lerpMod = newMod;
        }

        public void OnEveryFrame()
        {
            if (_mercury == null) return;
            Vector2 newMSD = _mercury.sizeDelta;
            // With mod 1 this closes half the remaining gap per frame, so from 0 toward 100 the
            // height goes 50, 75, 87.5; the speed depends on frame rate.
            newMSD.y = Mathf.Lerp(newMSD.y, _targetSize, 0.5f * _lerpMod);
            _mercury.sizeDelta = newMSD;
        }
        
        public IEnumerator<float> BeepRoutine()
        {
            float beepStartPoint = 3f;
            while (true)
            {
                float remaining = SingletonKTBehavior<DFModel>.instance.GetSecondsLeft();
                // Beeps only between 3 and 0.25 seconds left; otherwise it yields one frame and
                // checks again.
                if (remaining > beepStartPoint || remaining < 0.25f)
                {
                    yield return float.NegativeInfinity;
                    continue;
                }

                // Maps 2.75 seconds to 0 and zero seconds to 1 with clamping, so 1.375 seconds
                // left gives 0.5 and anything from 2.75 to 3 seconds gives 0.
                float percentLeft = Mathf.InverseLerp(beepStartPoint - 0.25f, 0f, remaining);
                float pitch = _beepPitchRange.GetLerped(_beepCurve.Evaluate(percentLeft));
                float volume = _beepVolumeRange.GetLerped(_beepCurve.Evaluate(percentLeft));
                SoundParams parms = new SoundParams(pitch, volume, "BadBeep", 1, false);
                var beep = SingletonKTBehavior<SoundLibrary>.instance.PlaySound(parms);
                // Waits for the clip to finish; a higher pitch plays it faster, so its length is
                // divided by the pitch.
                yield return Timing.WaitForSeconds(beep._clip.length / pitch);
            }
        }

        public void SetPercent(float percent)
        {
            if (_yRange == null || _targetPercent == Single.NaN) return;
            _targetPercent = _percentCurve.Evaluate(percent);
            // The height is taken from _yRange at the curve-reshaped percent.
            _targetSize = _yRange.GetLerped(_targetPercent);
        }
    }
}
