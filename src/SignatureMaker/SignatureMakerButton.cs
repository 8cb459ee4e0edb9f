/*
 * Animates one signature-maker button and reports its clicks to the signature controller by object
 * name. When revealed, the button slides down from a spot 30 units above its laid-out position,
 * pops a tutorial bubble and then throbs in scale. Init must run before Reveal or ClickButton,
 * because it caches the rect, button, bubble and both positions and registers the click listener.
 * Separate tags for the slide and the throb let either be killed without touching the other.
 */
using System.Collections.Generic;
using DG.Tweening;
using MEC;
using UnityEngine;
using UnityEngine.UI;

namespace SignatureMaker
{
	public class SignatureMakerButton : KTBehavior
	{
		TutorialBubble _bubble = null;
		public bool _eventuallyStopThrobbing = false;

		RectTransform _rt;
		Button _button;
		Vector2 _showPos;
		Vector2 _hidePos;
		string _tag;	// anim activated on showing the button
		string _throbTag;	// slight callout up and down for the button after its revealed. fw the tutorial

		public void Init()
		{
			_tag = Routines.GetTag(this, "sigbutt");
			_throbTag = Routines.GetTag(this, "sigbutthr");

			_rt = GetComponent<RectTransform>();
			_bubble = transform.Find("Bubble").GetComponent<TutorialBubble>();
			_bubble.Init();

			_button = GetComponent<Button>();
			_button.onClick.AddListener(ClickButton);

			_showPos = _rt.anchoredPosition;
			// The hidden spot is 30 units higher; a laid-out position of (0, -100) hides at (0,
			// -70).
			_hidePos = _showPos + new Vector2(0, 30);

			_rt.anchoredPosition = _hidePos;
		}

		public void ClickButton()
		{
			// Killing the throb and easing the scale back to one leaves the button at normal size
			// once it has been pressed.
			Routines.Kill(_throbTag);
			_rt.DOScale(Vector3.one, 0.5f).SetId(_throbTag).SetEase(Ease.OutBack);
			SingletonKTBehavior<SignatureController>.instance.ClickedButton(transform.name);
		}

		public void Reveal(bool state, bool immediate)
		{
			_button.interactable = state;
			SoundParams soundParams = new SoundParams(1, 1, "zoomIn", 1, false);
			SingletonKTBehavior<SoundLibrary>.instance.PlaySound(soundParams);
			var dest = state ? _showPos : _hidePos;

			Routines.Kill(_tag);
			Routines.Kill(_throbTag);
			_bubble.Stop();
			// An immediate hide also snaps the bubble shut; an immediate show leaves the bubble as
			// it was after Stop.
			if(immediate)
			{
				_rt.anchoredPosition = dest;
				if(!state)
				{
					_bubble.Show(state, immediate);
				}
				return;
			}

			Timing.RunCoroutine(ShowRoutine(dest, state, immediate), _tag);
		}

		public IEnumerator<float> ShowRoutine(Vector2 dest, bool state, bool immediate)
		{
			var sec = 0.5f;
			_rt.DOAnchorPos(dest, sec).SetEase(state ? Ease.OutBack : Ease.InBack).SetId(_tag);
			
			// Waits 0.55 s, just past the 0.5 s slide, so the bubble appears after the button
			// settles.
			yield return Timing.WaitForSeconds(sec * 1.1f);
			_bubble.Show(state, immediate);

			// -1 makes the yoyo throb repeat forever; with _eventuallyStopThrobbing it runs 6
			// legs, so it ends back at the starting scale.
			int loops = -1;
			if(_eventuallyStopThrobbing)
			{
				loops = 6;
			}
			if(state)
			{
				_rt.DOScale(1.1f, 0.5f).SetId(_throbTag).SetLoops(loops, LoopType.Yoyo).SetEase(Ease.OutCubic);
			}
		}
	}
}
