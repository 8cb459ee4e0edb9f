/*
 * Slides a text label onto and off the screen, and colors its translated word in two parts to show
 * the wind from `FJGameModel`. The wind is mapped with (wind + 1) / 2, so −1 becomes 0 and 1
 * becomes 1. Call `Init` first. `Show(true)` sets the starting split. After that, `UpdateGauge`
 * eases toward the wind on each call, but does nothing until the show tween has completed. It
 * redraws, plays a sound and pulses the scale only when the rounded letter index changes.
 */
using MEC;
using DG.Tweening;
using TMPro;
using UnityEngine;

namespace FrogJump {
	public class WindGaugeManager : SingletonKTBehavior<WindGaugeManager> {
		MinMax _xRange;
		RectTransform _rt;
		TextMeshProUGUI _text;
		Vector2 _hiddenPosition;
		Vector2 _showingPosition;
		bool _isShowing;

		float _bump;
		string _tag;
		string _word;
		MinMax _pitchRange = new MinMax(0.9f, 1.1f);

		float _previousRawWindex;
		int _previousIntWindex;

		public void Init() {
			_tag = Routines.GetTag(this, "wgm");
			_text = GetComponent<TextMeshProUGUI>();
			_word = Translation.instance.Get("FJ_UI_WINDSPEED");
			_rt = GetComponent<RectTransform>();
			_showingPosition = _rt.localPosition;
			_hiddenPosition = _rt.localPosition;
			// The hidden position sits two label heights above the showing position.
			_hiddenPosition.y += _rt.sizeDelta.y * 2f;
			_rt.localPosition = _hiddenPosition;
		}

		void FinishShowing() {
			_isShowing = true;
		}

		public void Show(bool state) {
			if (state) {
				_text.text = _word;
				float displayWindex = (FJGameModel.instance._currentWind + 1f) / 2f;
				// The starting split sits at one end of the word: index 0 when the mapped wind is
				// above 0.5, otherwise the word length.
				var wi = displayWindex > 0.5f ? 0 : _word.Length;
				_previousRawWindex = wi;
				_previousIntWindex = wi;

				SetColoredText(wi);
				
				_rt.DOLocalMove(_showingPosition, 1f).SetEase(Ease.OutCubic).OnComplete(FinishShowing).SetId(_tag);
			} else {
				_isShowing = false;
				_rt.DOLocalMove(_hiddenPosition, 1f).SetEase(Ease.InCubic).SetId(_tag);
			}
		}

		public void SetColoredText(int percentFull) {
			string s = _word;
			// The prefix color tag covers the first `percentFull` characters, and the inserted tag
			// colors the rest. `Insert` needs 0 ≤ index ≤ word length.
			s = s.Insert(percentFull, "<#FFFFFF>");
			_text.text = "<#8888FF>" + s;
		}

		public void OnFillLetter(float percentFull) {
			SoundLibrary.instance.PlaySound(new SoundParams(_pitchRange.GetLerped(percentFull), 0.5f, "windLetter"));
			_rt.DOScale(Vector3.one * 1.1f, 0.3f).SetEase(Ease.InOutCubic).SetId(_tag).SetLoops(2, LoopType.Yoyo);
		}

		public void UpdateGauge() {
			if (!_isShowing) {
				return;
			}
			float displayWindex = (FJGameModel.instance._currentWind + 1f) / 2f;
			// The target index runs from 0 to Length − 1.
			var wi = (_word.Length - 1) * displayWindex;
			// Each call moves 3% of the remaining distance. For example, from 0 toward 9 gives
			// 0.27, so the index drifts toward the wind over many calls.
			var asd = Mathf.Lerp(_previousRawWindex, wi, 0.03f);
			_previousRawWindex = asd;

			var int_wi = Mathf.RoundToInt(asd);
			if (int_wi == _previousIntWindex) {
				return;
			}

			OnFillLetter(asd);
			_previousIntWindex = int_wi;
			SetColoredText(int_wi);
		}
	}
}
