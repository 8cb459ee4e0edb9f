/*
 * Shows a pause button and a gamepad panel that slides down over gameplay. Pressing pause or
 * resume (or the Android back button, which Init routes to OnHitPause) runs a coroutine that flips
 * App.instance._isPaused, fades the overlay and reports PAUSE or RESUME through the modal
 * callback. Replay and quit lock all input, hide the pad and fade the overlay. After the TV
 * animator's delay they turn the TV off, then call the callback and the matching App method.
 * _pauseRoutineTag names both the toggle coroutine and the gamepad tweens, so each new toggle
 * cancels any slide still running.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.UI;
using DG.Tweening;
using TMPro;
using MEC;

public class Modal_PauseMenu : AppModal {

	public ModalCallback _cb;
	private string _pauseRoutineTag;
	private string _pauseButtonTag;
	/// <summary>
	/// Cleared only by replay and quit, so once either starts, every button handler here ignores
	/// further presses.
	/// </summary>
	private bool _allowInput = true;

	private Vector2 _gamePadShowingPosition;
	private Vector2 _gamePadHidingPosition;
	private RectTransform _gamePad;

	[HideInInspector]
	public CanvasGroup _pauseButtonGroup;
	/// <summary>
	/// Becomes true after the first pause, so every later reveal of the pause button fades to 0.25
	/// instead of full alpha.
	/// </summary>
	private bool _showDimmedPauseButton;

	TVScreenAnimator _tvScreenAnimator;
	[HideInInspector]
	public RectTransform _pauseButton;
	
    public override void Init(ModalType modalType, ModalCallback cb, Dictionary<string, object> parms, AppOverlay overlay) {
		base.Init(modalType, cb, parms, overlay);
		_pauseRoutineTag = StringUtils.MakeTag("prt");
		_pauseButtonTag = StringUtils.MakeTag("prtpbt");
		_cb = cb;
		UnityEvent backEvent = new UnityEvent();
		backEvent.AddListener(OnHitPause);
		SingletonMonoBehavior<AndroidBackButton>.instance.Set(new BackButtonEvent(backEvent, BackButtonEventType.PAUSER));

		RectTransform canvasRect = gameObject.GetComponentInParent<Canvas>().GetComponent<RectTransform>();
		_gamePad = transform.Find("GamePad").GetComponent<RectTransform>();
		_gamePadShowingPosition = _gamePad.anchoredPosition;
		// The hidden spot is one canvas height above the showing spot. For example, a 1920-high
		// canvas and a showing position of (0,-200) give (0,1720).
		_gamePadHidingPosition = _gamePadShowingPosition + new Vector2(0.0f, canvasRect.rect.height);
		_gamePad.anchoredPosition = _gamePadHidingPosition;
		_pauseButtonGroup = transform.Find("PauseButton").GetComponent<CanvasGroup>();
		_pauseButton = _pauseButtonGroup.GetComponent<RectTransform>();

		_tvScreenAnimator = transform.Find("TVScreen").GetComponent<TVScreenAnimator>();
		_tvScreenAnimator.Init();

    	// With no pause menu, the button is set to alpha 0 at once and cannot be clicked;
    	// otherwise it fades in.
    	if (App.instance._noPauseMenu) {
			ShowPauseButton(false, true);
		} else {
			ShowPauseButton(true, false);
		}

		return;
    }

	public override void OnDestroy() {
		// Skipped when App is already gone, for example during shutdown.
		if (App.instance) {
			App.instance._isPaused = false;
			SingletonMonoBehavior<AndroidBackButton>.instance.Unset();
		}
		base.OnDestroy();
	}

	public void OnHitPause() {
		if (!_allowInput) {
			return;
		}

		SingletonKTBehavior<SoundLibrary>.instance.PlaySound("ControllerButton", 0.05f);
		// Killing the tagged routine first means rapid presses restart the toggle rather than
		// running two toggles at once.
		Timing.KillCoroutines(_pauseRoutineTag);
		Timing.RunCoroutine(OnHitPauseRoutine(), _pauseRoutineTag);
	}

	public void OnHitResume() {
  		if (!_allowInput) {
			return;
		}

		SingletonKTBehavior<SoundLibrary>.instance.PlaySound("ControllerButton", 0.05f);
		Timing.KillCoroutines(_pauseRoutineTag);
		Timing.RunCoroutine(OnHitPauseRoutine(), _pauseRoutineTag);
		return;
	}

	public void OnHitReplay() {
		if (!_allowInput) {
			return;
		}

		SingletonKTBehavior<SoundLibrary>.instance.PlaySound("ControllerButton", 0.05f);
		_allowInput = false;
		ShowGamepad(false);
		_overlay.FadeOut();
		// Waits the animator's _sec before the TV-off animation; the callback and OnReplayGame run
		// only after it finishes.
		Timing.CallDelayed(_tvScreenAnimator._sec, () => {
			_tvScreenAnimator.TurnOffTV(()=>{
				_cb.Invoke(Response.REPLAY, this);
				App.instance.OnReplayGame();
			}, false);
		}, gameObject);
	}

    public void OnHitQuit() {
    	if (!_allowInput) {
			return;
		}

		SingletonKTBehavior<SoundLibrary>.instance.PlaySound("TVoffCRT", 0.05f);
		_allowInput = false;
		ShowGamepad(false);
		_overlay.FadeOut();
		Timing.CallDelayed(_tvScreenAnimator._sec, () => {
			_tvScreenAnimator.TurnOffTV(()=>{
				_cb.Invoke(Response.QUIT, this);
				App.instance.OnQuitGame(new SceneChangeParams(GameScene.LivingRoom));
			}, false);
		}, gameObject);
    }

    private void ShowGamepad(bool isShowing) {
    	Vector2 targetPosition = isShowing ? _gamePadShowingPosition : _gamePadHidingPosition;
    	float sec = isShowing ? 0.5f : 0.25f;
    	Ease ease = isShowing ? Ease.OutBack : Ease.InBack;
    	// The tween carries the routine tag so OnHitPauseRoutine's DOTween.Kill stops a slide that
    	// is still running before it starts the opposite one.
    	_gamePad.DOAnchorPos(targetPosition, sec, false).SetEase(ease).SetId(_pauseRoutineTag);    	
    }

    /// <summary>
    /// Alpha trace: if state is true and not immediate, it fades to 1 (or 0.25 once dimmed) over
    /// 0.5 s, then to 0.25 over 3 s after a 3 s delay. If state is true and immediate, it is set to
    /// 0.25. If state is false, it goes to 0 and cannot be clicked.
    /// </summary>
    private void ShowPauseButton(bool state, bool immediately = false) {
    	// Stops a pending delayed dim so it cannot fade a button that was just hidden.
    	DOTween.Kill(_pauseButtonTag);
		float toAlpha = 1.0f;
		float dimAlpha = 0.25f;
		if (_showDimmedPauseButton) {
			toAlpha = dimAlpha;
		}
		if (!state) {
			toAlpha = 0.0f;
		} else if (immediately) {
			toAlpha = dimAlpha;
		}
    	// Set before any fade, so a hidden button stops taking clicks at once.
    	_pauseButtonGroup.interactable = state;
    	if (immediately) {
    		_pauseButtonGroup.alpha = toAlpha;
    	} else {
    		_pauseButtonGroup.DOFade(toAlpha, 0.5f).SetId(_pauseButtonTag);
    		if (state) {
    			_pauseButtonGroup.DOFade(dimAlpha, 3.0f).SetDelay(3.0f).SetId(_pauseButtonTag);
    		}
    	}
    }

    /// <summary>
    /// Acts on the Button component itself, apart from the CanvasGroup interactable flag that
    /// ShowPauseButton sets.
    /// </summary>
    public void EnablePauseButton(bool state) {
    	_pauseButton.GetComponent<Button>().interactable = state;
    }

	/// <summary>
	/// The pad direction comes from the paused flag before it flips, so an unpaused game slides the
	/// pad in. The flag flips only after one frame.
	/// </summary>
	IEnumerator<float> OnHitPauseRoutine() {
		DOTween.Kill(_pauseRoutineTag);
		ShowGamepad(!App.instance._isPaused);
		yield return Timing.WaitForOneFrame;

		App.instance._isPaused = !App.instance._isPaused;

		if (App.instance._isPaused) {
			_overlay.Fade(0.5f);
			_cb.Invoke(Response.PAUSE, this);
			ShowPauseButton(false, false);
			_showDimmedPauseButton = true;
		} else {
			_overlay.FadeOut(0.5f);
			_cb.Invoke(Response.RESUME, this);
			ShowPauseButton(true, false);
		}
	}

}
