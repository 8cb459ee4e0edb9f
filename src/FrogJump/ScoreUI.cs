/*
 * Slides a status panel in and out and sequences what it shows. Init takes the current anchored y
 * as the shown position, sets the hidden one a panel height higher and starts hidden. ShowStatus
 * restarts StatusRoutine under one tag. For a finite goal the routine shows it in sparkling yellow
 * and consumes the goal advice. Unless the origin was "OnStartPlaying" on a finite goal, it then
 * shows the best score, slides out and hides advice.
 */
using System.Collections.Generic;
using MEC;
using UnityEngine;
using DG.Tweening;

namespace FrogJump
{
	public class ScoreUI : KTBehavior
	{
		public RectTransform _rt;
		private float _animTime = 1;
		private float _readTime = 5;
		private ScoreTextBehavior _scoreTextBeh;
		private bool _isShowing;
		public float _showY;
		public float _hideY;
		private string _tag;

		public void Init()
		{
			_tag = Routines.GetTag(this, "scoreui");
			_rt = GetComponent<RectTransform>();
			_isShowing = false;
			_scoreTextBeh = transform.Find("StatusText").GetComponent<ScoreTextBehavior>();
			_scoreTextBeh.Init();
			_showY = _rt.anchoredPosition.y;
			_hideY = _showY+_rt.sizeDelta.y;
			SetY(_hideY);
		}

		public void SetY(float y)
		{
			Vector2 v = _rt.anchoredPosition;
			v.y = y;
			_rt.anchoredPosition = v;
		}

		public void ShowStatus(bool wasBest, string origin = "none")
		{
			// Stops any earlier status sequence so only one runs at a time.
			Timing.KillCoroutines(_tag);
			Timing.RunCoroutine(StatusRoutine(wasBest, origin), _tag);
		}

		public IEnumerator<float> StatusRoutine(bool wasBest, string origin)
		{
			Show();
			bool isInfiniteLevel = SingletonKTBehavior<FJGameModel>.instance._currentMission._scoreGoal == float.PositiveInfinity;
			// Example: origin "OnStartPlaying" with goal 50 shows the goal, skips the best score
			// and leaves the panel shown.
			bool showBestScore = (origin != "OnStartPlaying" || isInfiniteLevel);
			if (!isInfiniteLevel)
			{
				_scoreTextBeh._prefix = SingletonMonoBehavior<Translation>.instance.Get("FJ_UI_GOAL");
				_scoreTextBeh.ShowScore(Mathf.RoundToInt(SingletonKTBehavior<FJGameModel>.instance._currentMission._scoreGoal),true, Color.yellow);
				yield return Timing.WaitForSeconds(_animTime);
				SingletonKTBehavior<FJGameController>.instance.ConsumeAdvice("goalPanel");
				yield return Timing.WaitForSeconds(_readTime);
			}

			if (showBestScore)
			{
				_scoreTextBeh._prefix = SingletonMonoBehavior<Translation>.instance.Get("FJ_UI_BEST");
				Color scoreColor = wasBest ? Color.cyan: Color.white;
				_scoreTextBeh.ShowScore(SingletonKTBehavior<FJGameModel>.instance._bestScore,wasBest,scoreColor);
				yield return Timing.WaitForSeconds(_readTime);
				Hide();
				SingletonKTBehavior<FJGameController>.instance.HideAdvice(true);
			}
		}

		private void Hide()
		{
			// _isShowing makes Show and Hide do nothing when the panel is already in that state.
			if (!_isShowing)
				return;

			_isShowing = false;
			_rt.DOAnchorPosY(_hideY, _animTime).SetEase(Ease.InCubic).SetId(_tag);
		}

		private void Show()
		{
			if (_isShowing)
				return;

			_isShowing = true;
			_rt.DOAnchorPosY(_showY, _animTime).SetEase(Ease.OutCubic).SetId(_tag);
		}
	}
}
