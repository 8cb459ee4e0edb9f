using System.Collections.Generic;
using MEC;
using Shop;
using UnityEngine;

/// <summary>
/// Joins the cat's rules (MailCatModel) to its looks (MailCatView), both on this object. The
/// model's _isMoving, _isSpeaking and _isAnimating stay true while a walk, a line or an
/// animation lasts, so callers can wait on them.
/// </summary>
public class MailCatController : KTBehavior
{
	public MailCatModel _model;

	MailCatView _view;
	string _moveTag;
	string _speakTag;
	string _animTag;
	bool _quiet;
	bool _stopped;

	public void Init()
	{
		_moveTag = Routines.GetTag(this, "mcmov");
		_speakTag = Routines.GetTag(this, "mcspk");
		_animTag = Routines.GetTag(this, "mcani");

		_model = GetComponent<MailCatModel>();
		_view = GetComponent<MailCatView>();
		_model.Init();
		_view.Init(_model);
		_quiet = false;
		_stopped = false;
	}

	public void Animate(MailcatAnim anim)
	{
		Routines.Kill(_animTag);
		Timing.RunCoroutine(AnimateRoutine(anim), _animTag);
	}

	IEnumerator<float> AnimateRoutine(MailcatAnim anim)
	{
		_model._isAnimating = true;
		yield return Timing.WaitForSeconds(_view.Animate(_model.GetSprites(anim)));
		_model._isAnimating = false;
	}

	/// <summary>
	/// A new line cuts off the one being said.
	/// </summary>
	public void Speak(MailcatTopic topic)
	{
		string msg = _model.GetMailcatDialogue(topic);
		Routines.Kill(_speakTag);
		Timing.RunCoroutine(SpeakRoutine(msg), _speakTag);
	}

	IEnumerator<float> SpeakRoutine(string msg)
	{
		_model._isSpeaking = true;
		yield return Timing.WaitUntilDone(_view.Speak(msg), _speakTag);
		_model._isSpeaking = false;
		_model.ResetWaitingTime();
	}

	public void MoveTo(string station, bool immediately)
	{
		Routines.Kill(_moveTag);
		if (immediately)
		{
			_view.MoveImmediately(station);
			_model._isMoving = false;
			return;
		}
		Timing.RunCoroutine(MoveRoutine(station), _moveTag);
	}

	IEnumerator<float> MoveRoutine(string station)
	{
		_model._isMoving = true;
		yield return Timing.WaitForSeconds(_view.Move(station));
		_model._isMoving = false;
	}

	/// <summary>
	/// Ends whatever the cat is doing now; it may still act on its own afterwards.
	/// </summary>
	public void Stop()
	{
		Routines.Kill(_moveTag);
		Routines.Kill(_speakTag);
		Routines.Kill(_animTag);
		_view.Stop();
		_model._isMoving = false;
		_model._isSpeaking = false;
		_model._isAnimating = false;
	}

	/// <summary>
	/// Stops the cat and keeps it from acting on its own again, for when the shop is being left.
	/// </summary>
	public void StopAll()
	{
		Stop();
		_stopped = true;
	}

	/// <summary>
	/// Chatter and idle animations, only while nothing else is going on: a tap on the left of the
	/// screen gets a personal comment, a long wait gets a waiting line, and otherwise the cat is
	/// impatient now and then or plays an idle animation.
	/// </summary>
	public void OnEveryFrame()
	{
		if (_stopped || _quiet || !ShopModel.instance._isShopReady || _model._isMoving || _model._isSpeaking)
		{
			return;
		}

		if (_model.CanMakePersonalComment())
		{
			Speak(MailcatTopic.PERSONAL);
			Animate(_model.GetPersonalCommentAnimation());
		}
		else if (_model.CanTalkAboutWaiting())
		{
			Speak(MailcatTopic.WAIT);
		}
		else if (_model._isAnimating)
		{
			return;
		}
		else if (_model.CanBeImpatient())
		{
			Animate(MailcatAnim.impatient);
		}
		else if (_model.CanDoIdleAnimation())
		{
			Animate(_model.GetIdleAnimation());
		}
	}

	/// <summary>
	/// The cat keeps quiet during a closer look, behind a modal and on the way out.
	/// </summary>
	public void AdjustUIForState(ViewingMode newMode, string state)
	{
		_quiet = newMode != ViewingMode.ACCORDION || state == "modal" || state == "exiting";
		if (!_quiet)
		{
			_model.ResetWaitingTime();
		}
	}
}
