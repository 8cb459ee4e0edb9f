/*
 * Drives the shop cat on screen for a MailCatModel. Init finds its station markers, talk bubble,
 * MeowSpeaker and sprite animator. The view then plays sprite animations, hops between named
 * stations and speaks lines. It returns durations so callers can wait, and the hop tweens and hop
 * coroutine share one tag.
 */
using UnityEngine;
using DG.Tweening;
using System.Collections;
using System.Collections.Generic;
using MEC;


namespace Shop
{
	public class MailCatView : KTBehavior
	{
		Vector2 _hop = new Vector2(0.3f, 0.1f);
		float _hopTime = 0.2f;

		string _customAnimTag;
		string _hopTag;
		string _talkTag;

		TalkBubble _talkBubble;
		MeowSpeaker _meowSpeaker;
		AnimatedSprite _animatedSprite;
		Transform _mailCatStationParent;
		MailCatModel _model;

		public void Init(MailCatModel model)
		{
			_model = model;
			_talkTag = Routines.GetTag(this, "mctal");
			_hopTag = Routines.GetTag(this, "mchop");
			bool isPhone = SingletonKTBehavior<ShopModel>.instance._deviceMode == ShopDeviceMode.PHONE;
			var parentString = isPhone ? "MailCatStations/Phone" : "MailCatStations/Tablet";
			_mailCatStationParent = GameObject.Find(parentString).transform;


			_talkBubble = GameObject.Find("CatTalkBubbleCanvas").GetComponent<TalkBubble>();
			_talkBubble.Init();


			_meowSpeaker = GameObject.Find("CatTalkBubbleCanvas").GetComponent<MeowSpeaker>();
			_meowSpeaker.Init();


			_animatedSprite = transform.Find("Sprite").GetComponent<AnimatedSprite>();
			_animatedSprite.Init();
		}


		public float Animate(Sprite[] frames)
		{
			_animatedSprite.Play(frames, 1, -666);
			// The returned duration is frame count over the animator's fps; for example, 12 frames
			// at 24 fps gives 0.5 s.
			return (frames.Length) * (1f/_animatedSprite._fps);
		}

		public void StopAnimating()
		{
			_animatedSprite.Stop();
		}

		public void Stop()
		{
			StopAnimating();
			Routines.Kill(_hopTag);
			_meowSpeaker.StopSpeaking();
			_talkBubble.StopSpeaking();
		}

		public void MoveImmediately(string stationName)
		{
			var trans = _mailCatStationParent.transform.Find(stationName);
			if (trans == null)
			{
				Debug.LogError("Couldn't find destination: " + stationName);
				return;
			}
			transform.position = trans.position;
			transform.rotation = trans.rotation;
		}

		public float Move(string stationName)
		{
			var pos = _mailCatStationParent.transform.Find(stationName);
			var posPosition = pos.position;
			var posEuler = pos.eulerAngles;
			var posScale = pos.localScale;

			var dist = Vector3.Distance(transform.position, posPosition);
			// One hop per 0.3 units, rounded up: a distance of 1.0 gives 4 hops and 0.8 s. The
			// jump, rotation and scale tweens all span that total.
			int numHops = Mathf.CeilToInt(dist / _hop.x);
			var total = numHops * _hopTime;


			transform.DOJump(posPosition, _hop.y, numHops, total).SetId(_hopTag).SetEase(Ease.Linear);
			transform.DORotate(posEuler, total).SetId(_hopTag).SetEase(Ease.OutBack);
			transform.DOScale(posScale, total).SetEase(Ease.Linear).SetId(_hopTag);

			Timing.RunCoroutine(ShowHops(numHops, _hopTime),_hopTag);
			return total;
		}

		public IEnumerator<float> ShowHops(int hops, float timePer)
		{
			Sprite[] hopAnim = _model.GetSprites(MailcatAnim.hop);


			// Playback speed is set so the whole hop animation fits one hop; for example, 6 frames
			// over 0.2 s plays at 30 fps.
			float animFPS = hopAnim.Length / _hopTime;
			for (int i = 0; i < hops; i++)
			{
				_animatedSprite.Play(hopAnim,1, animFPS);

				var p = new SoundParams("CatJump", 0.1f, .125f);
				SingletonKTBehavior<SoundLibrary>.instance.PlaySound(p);
				yield return Timing.WaitForSeconds(timePer);
			}
		}


		public IEnumerator<float> Speak(string msg)
		{
			
			// The meows start without being awaited; the coroutine finishes when the talk bubble's
			// text animation does.
			_meowSpeaker.Speak(msg);
			yield return Timing.WaitUntilDone(_talkBubble.SetTextAndAnimate(msg), _talkTag);
		}
	}
}
