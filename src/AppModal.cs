/*
 * Base class for modal panels that slide between a hidden and a shown anchored position. Init
 * takes the shown position from the current layout and places the hidden one 1.5 canvas heights
 * higher. Enter and Exit tween between the two positions with Back eases and fade the shared
 * overlay. Progress is reported through the base callback as ENTERING, FINISHED_ENTERING, EXITING
 * and COMPLETE.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using DG.Tweening;

public abstract class AppModal : KTBehavior {
	public enum Response {
		ERR_UNKNOWN_MODAL_TYPE,
		ENTERING,
		FINISHED_ENTERING,
		PAUSE,
		RESUME,
		REPLAY,
		QUIT,
		CONTACTING_NETWORK,
		INELIGIBLE,
		NEED_SIGNATURE,
		YES,
		NO,
		SETTINGS_NEXT_LANGUAGE,
		SETTINGS_GAMES_RESET,
		SETTINGS_MAKE_SIGNATURES,
		SETTINGS_CREDITS,
		SETTINGS_TOGGLE_MUSIC,
		SETTINGS_RATING,
		SETTINGS_GOALS_MODAL,
		SETTINGS_RESTORE_PURCHASES,
		EXITING,
		COMPLETE,
		SKIPPING,
		CANCELLED,
		PURCHASES_READY,
	}

	[HideInInspector] public string _tag;
	public Color _overlayColor = new Color(0, 0, 0, .5f);
	Vector2 _hidingAnchorPos;
	Vector2 _showingAnchorPos;
	[HideInInspector] public AppOverlay _overlay;
	RectTransform _rt;
	ModalCallback _baseCB;
	[HideInInspector] public ModalType _modalType;
	[HideInInspector] public bool _isShowing;
	bool _exiting;
	float _startTime;
	public bool _isMute;
	/// <summary>
	/// 1.70158 is the standard default overshoot for Back eases.
	/// </summary>
	float _overshootToUse = 1.70158f;

	public virtual void Init(ModalType modalType, ModalCallback baseCB, Dictionary<string, object> parms, AppOverlay overlay) {
		_startTime = Time.time;
		_overlay = overlay;
		_modalType = modalType;
		_baseCB = baseCB;
		_tag = StringUtils.MakeTag("BaseModal_NotRegistered");
		CanvasScaler scaler = TransformUtils.FindInParent<CanvasScaler>(transform);
		_rt = GetComponent<RectTransform>();
		_showingAnchorPos = _rt.anchoredPosition;
		_hidingAnchorPos = _rt.anchoredPosition;
		// For example, with a canvas 1080 units tall, the hidden y is the shown y plus 1620.
		_hidingAnchorPos.y += scaler.GetComponent<RectTransform>().sizeDelta.y * 1.5f;
		KTLocalize[] localizers = (gameObject.GetComponentsInChildren<KTLocalize>());
		foreach ( KTLocalize localizer in localizers ) {
			localizer.Init();
		}
	}

	public void EnterFromBottom() {
		// Call this after Init, since Init overwrites the hiding position. The modal then rises
		// from 60 units below its shown spot.
		_hidingAnchorPos = _showingAnchorPos + new Vector2(0, -60);
	}

	public int GetTimeSinceStart() {
		// The result is in milliseconds since Init, for example 2.5 s gives 2500.
		return Mathf.RoundToInt((Time.time - _startTime) * 1000);
	}

	public void DisableOverlayBlockingClicks() {
		_overlay.TurnBlocking(false);
		_overlay.Blocking(false);
		// An alpha of 1/256 keeps the overlay almost invisible, and clicks are no longer blocked.
		_overlay._fullColor = new Color(0, 0, 0, 1/256f);
	}

	public void SetEaseOverShoot(float overshoot) {
		_overshootToUse = overshoot;
	}

	public void Enter(bool immediately = false) {
		_baseCB.Invoke(Response.ENTERING, this);
		_overlay.Fade();
		if ( !_isMute ) {
			SoundLibrary.instance.PlaySound("ModalDown", .1f);
		}
		_isShowing = true;
		if ( immediately ) {
			Routines.Kill(_tag);
			_rt.anchoredPosition = _showingAnchorPos;
		} else {
			_rt.DOAnchorPos(_showingAnchorPos, 1f).SetEase(Ease.OutBack, _overshootToUse).SetId(_tag).OnComplete(OnEntered);
		}
	}

	public virtual void Hide() {
		_rt.anchoredPosition = _hidingAnchorPos;
		_isShowing = false;
	}

	public virtual void Show() {
		_rt.anchoredPosition = _showingAnchorPos;
		_isShowing = true;
	}

	public void Exit() {
		// _exiting is never reset, so Exit runs only once per modal instance.
		if ( _exiting ) return;
		_exiting = true;
		_isShowing = false;
		_overlay.FadeOut();
		_baseCB.Invoke(Response.EXITING, this);
		if ( !_isMute ) {
			SoundLibrary.instance.PlaySound("ModalUp", .1f);
		}
		_rt.DOAnchorPos(_hidingAnchorPos, .5f).SetEase(Ease.InBack, _overshootToUse).SetId(_tag).OnComplete(OnExited);
	}

	void OnEntered() {
		_baseCB.Invoke(Response.FINISHED_ENTERING, this);
	}

	public void OnExited() {
		// Destroy on the AppOverlay removes only that component, not its GameObject.
		Destroy(_overlay);
		_baseCB.Invoke(Response.COMPLETE, this);
	}
}
