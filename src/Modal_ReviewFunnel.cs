/*
 * Runs a three-screen review prompt that opens on the question screen; Yes there moves to the
 * happy screen and No moves to the sad screen. On the happy screen Yes calls
 * Promote.OnRateApp(true) and exits, on the sad screen Yes calls Promote.OnSendEmail and exits,
 * and No on either of those screens just exits. Each change of screen kills every tween under
 * _bulgeTag, fades all three title/content pairs out, fades the chosen pair in, and binds the
 * Android back button to OnHitNo again. Every press is sent to analytics with the state it was
 * made in.
 */
using UnityEngine;
using UnityEngine.Events;
using MEC;
using UnityEngine.UI;
using System.Collections.Generic;
using DG.Tweening;

public class Modal_ReviewFunnel : AppModal 
{
	enum FunnelState
	{
		QUESTION,
		HAPPY,
		SAD
	}

	CanvasGroup _happyTitle;
	CanvasGroup _happyContent;
	CanvasGroup _sadTitle;
	CanvasGroup _sadContent;
	CanvasGroup _questionTitle;
	CanvasGroup _questionContent;

	FunnelState _currentState;
	ModalCallback _cb;
	string _bulgeTag;

	public override void Init(ModalType modalType, ModalCallback cb, Dictionary<string,object> parms, AppOverlay overlay)
	{
		base.Init(modalType, cb, parms, overlay);

		// Every tween in this modal is tagged with this value, so ShowState can stop the looping
		// Yes pulse and any fades still running with a single Kill.
		_bulgeTag = Routines.GetTag(this, "refubu");

		_questionTitle = transform.Find("Title/title_area/QUESTIONTitle").GetComponent<CanvasGroup>();
		_happyTitle = transform.Find("Title/title_area/HAPPYTitle").GetComponent<CanvasGroup>();
		_sadTitle = transform.Find("Title/title_area/SADTitle").GetComponent<CanvasGroup>();

		_questionContent = transform.Find("Hole/QUESTIONContent").GetComponent<CanvasGroup>();
		_happyContent = transform.Find("Hole/HAPPYContent").GetComponent<CanvasGroup>();
		_sadContent = transform.Find("Hole/SADContent").GetComponent<CanvasGroup>();

		Hide();
		Enter(false);

		ShowState(FunnelState.QUESTION, true);
	}

	void ShowGroup(CanvasGroup group, CanvasGroup title, bool show, bool immediately = false)
	{
		Transform t = group.transform;

		group.interactable = show;
		group.blocksRaycasts = show;

		// When immediately is true, all durations and delays are multiplied by 0.01; for example,
		// a 0.25s fade becomes 0.0025s, so the first screen appears at once.
		float mod = immediately ? .01f : 1.0f;

		foreach(Transform trans in t)
		{
			// Only direct children whose name contains "Button" are switched on or off. The child
			// named exactly "YesButton" also starts scaling to 1.05 and back every 2s, without
			// end, after a 5s delay.
			if(trans.name.Contains("Button") == false) continue;

			trans.GetComponent<Button>().interactable = show;

			if(show && trans.name == "YesButton")
			{
				RectTransform rect = trans.GetComponent<RectTransform>();

				rect.DOScale(1.05f, 2)
				.SetEase(Ease.InOutSine)
				.SetId(_bulgeTag)
				.SetLoops(-1, LoopType.Yoyo)
				.SetDelay(5);

			}
			
		}

		// When a pair is shown, the title starts after 0.37s and the content after 0.5s, so the
		// title leads. When a pair is hidden, the fade has no delay.
		title.DOFade(show ? 1 : 0, .25f * mod)
		.SetId(_bulgeTag)
		.SetDelay(show ? (.37f * mod) : 0);

		group.DOFade(show ? 1 : 0, .25f * mod)
		.SetId(_bulgeTag)
		.SetDelay(show ? (.5f * mod) : 0);
	}

	void ShowState(FunnelState toShow, bool immediately = false)
	{
		// This has to run before any new tweens are made; otherwise the old pulse loop and
		// unfinished fades would keep running alongside the new ones.
		Routines.Kill(_bulgeTag);

		// The happy pair is the default here; only QUESTION and SAD replace it.
		CanvasGroup toShowContent = _happyContent;
		CanvasGroup toShowTitle = _happyTitle;

		if(toShow == FunnelState.QUESTION)
		{
			toShowContent = _questionContent;
			toShowTitle = _questionTitle;
		}
		else if(toShow == FunnelState.SAD)
		{
			toShowContent = _sadContent;
			toShowTitle = _sadTitle;
		}

		// All three pairs are hidden first, the target included, so that only the chosen pair is
		// left visible.
		ShowGroup(_happyContent, _happyTitle, false, immediately);
		ShowGroup(_sadContent, _sadTitle, false, immediately);
		ShowGroup(_questionContent, _questionTitle, false, immediately);

		ShowGroup(toShowContent, toShowTitle, true, immediately);

		_currentState = toShow;

		// Back acts like No, so from the question screen it leads to the sad screen, and from
		// either follow-up screen it exits.
		UnityEvent back = new UnityEvent();
		back.AddListener(OnHitNo);
		SingletonMonoBehavior<AndroidBackButton>.instance.Set(new BackButtonEvent(back, BackButtonEventType.CLOSE_MODAL));
	}

	public void OnHitYes()
	{
		// The state is recorded before the branch below changes it.
		SingletonMonoBehavior<KTAnalytics>.instance.Event("ReviewFunnel", _currentState.ToString(), "Yes");

		if(_currentState == FunnelState.QUESTION)
		{
			ShowState(FunnelState.HAPPY);
			SingletonKTBehavior<SoundLibrary>.instance.PlaySound("UIButton");
		}
		else if(_currentState == FunnelState.HAPPY)
		{
			Promote.OnRateApp(true);
			Exit();
		}
		else if(_currentState == FunnelState.SAD)
		{
			Promote.OnSendEmail();
			Exit();	
		}
	}

	public void OnHitNo()
	{
		SingletonMonoBehavior<KTAnalytics>.instance.Event("ReviewFunnel", _currentState.ToString(), "No");

		if(_currentState == FunnelState.QUESTION)
		{
			ShowState(FunnelState.SAD);
			SingletonKTBehavior<SoundLibrary>.instance.PlaySound("UIButton");
		}
		else if(_currentState == FunnelState.HAPPY)
		{
			Exit();
		}
		else if(_currentState == FunnelState.SAD)
		{
			Exit();	
		}
	}

	/// <summary>
	/// Clears the back-button binding that ShowState set.
	/// </summary>
	public override void OnDestroy()
	{
		SingletonMonoBehavior<AndroidBackButton>.instance.Unset();
		base.OnDestroy();
	}
}
