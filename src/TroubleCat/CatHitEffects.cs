/*
 * Plays the screen effects for hits and explosions: a flash overlay that fades out, a mask that
 * springs open and shut on full hits, and a fire object that rises, holds and sinks. Init must run
 * before any effect, since it finds the overlay, mask and particles by name and records the fire's
 * positions. Tweens share _tag, while the fire's hide coroutine has its own tag so a new explosion
 * can cancel it alone.
 */
using System.Collections.Generic;
using DG.Tweening;
using MEC;
using UnityEngine;

namespace TroubleCat
{
	public class CatHitEffects : SingletonKTBehavior<CatHitEffects>
	{
		public	float			_fullHitTweenTime	= 0.5f;
		public	MinMax			_fullHitRotation;
		public	Color			_flashColor;
		public	Color			_targetKillColor;
		public	float			_flashTime			= 0.1f;
		public	float			_targetKillTime		= 1f;
		public	Color			_catHitColor		= Color.red;
		public	float			_catHitTime			= 0.25f;
		public Transform		_hell;
		public	float			_fireHideY			= -0.1f;
		public	float			_fireTweenTime		= 0.5f;
		public	float			_fireShowTime		= 1.0f;
		

		/// <summary>
		/// Only y is tweened; ShowHit sets this with y at 0 and grows y to 10 while x and z stay at
		/// 300.
		/// </summary>
		private Vector3 		_fullHitScale		= new Vector3(300,10,300);
		private Vector3			_hellUpPos;
		private	Vector3			_hellDownPos;

		private	SpriteRenderer			_flashOverlay;
		private	SpriteRenderer			_invertMask;
		private ParticleSystem			_fireParticles;
		private string			_hideFireTag;
		private string			_tag;
		public void
		Init()
		{
			_tag					= Routines.GetTag(this,"cahief");
			_hideFireTag			= Routines.GetTag(this,"cahieft");
			_flashOverlay			= GameObject.Find("FlashOverlay").GetComponent<SpriteRenderer>();
			_invertMask				= GameObject.Find("InvertMask").GetComponent<SpriteRenderer>();
			_fireParticles			= GameObject.Find("FireParticles").GetComponent<ParticleSystem>();
			_invertMask.transform.localScale	= Vector3.zero;
			_hellUpPos				= _hell.transform.localPosition;
			_hell.gameObject.SetActive(false);
			// The hidden fire position sits _fireHideY below the shown one; with the default -0.1
			// it is 0.1 units lower.
			_hellDownPos			= _hellUpPos;
			_hellDownPos.y			+= _fireHideY;
		}
		public void
		TweenDownFullHit()
		{
			_invertMask.transform.DOScaleY(0,_fullHitTweenTime).SetEase(Ease.OutCirc).SetId(_tag);
		}
		/// <summary> Shows full or partial hit. </summary>
		public void
		ShowHit(bool isFullHit)
		{
			if (isFullHit)
			{
				Vector3	fullHitScale	= _fullHitScale;
				fullHitScale.y			= 0;
				_invertMask.transform.localScale	= fullHitScale;
				Vector3	rotation		= _invertMask.transform.eulerAngles;
				rotation.z				= _fullHitRotation.GetRandom();
				_invertMask.transform.eulerAngles	= rotation;
				_invertMask.transform.DOScaleY(_fullHitScale.y,_fullHitTweenTime).SetEase(Ease.InCirc).OnComplete(TweenDownFullHit).SetId(_tag);
			}
			_flashOverlay.color	= _flashColor;
			_flashOverlay.DOFade(0,_flashTime).SetId(_tag);
		}
		/// <summary> "Cat lost one heart" flash. </summary>
		public void
		ShowCatHPLoss(float healthRemaining)
		{
			Color	tintColor	= _catHitColor;
			// Less health gives a stronger tint: with 0.75 remaining the flash starts at alpha
			// 0.25.
			tintColor.a			= 1-healthRemaining;
			_flashOverlay.color	= tintColor;
			_flashOverlay.DOFade(0, _catHitTime).SetId(_tag);
		}
		/// <summary> Hides the fire after a delay. </summary>
		public IEnumerator<float>
		HideFireAfterTime()
		{
			// With the defaults the fire rises for 0.5 s and stays up 1 s before sinking, then
			// deactivates once the sink tween ends.
			yield return Timing.WaitForSeconds(_fireTweenTime + _fireShowTime);
			_hell.DOLocalMove(_hellDownPos, _fireTweenTime).SetEase(Ease.InBack).SetId(_tag);
			yield return Timing.WaitForSeconds(_fireTweenTime);
			_hell.gameObject.SetActive(false);
		}
		/// <summary> The explosion. </summary>
		public void
		ShowItemExplode()
		{
			// Cancels a pending hide from an earlier explosion so it cannot sink this new fire
			// early.
			Routines.Kill(_hideFireTag);
			var main			= _fireParticles.main;
			main.playOnAwake	= true;
			// Toggling the object off and on with playOnAwake set makes the particles play again
			// from the start.
			_fireParticles.gameObject.SetActive(false);
			_fireParticles.gameObject.SetActive(true);
			SingletonKTBehavior<SoundLibrary>.instance.PlaySound(new SoundParams("item_explosion", 0.1f, 0.5f));
			_hell.gameObject.SetActive(true);
			_hell.localPosition	= _hellDownPos;
			_hell.DOLocalMove(_hellUpPos, _fireTweenTime).SetEase(Ease.OutBack).SetId(_tag);
			Timing.RunCoroutine(HideFireAfterTime(), _hideFireTag);
			_flashOverlay.color	= _targetKillColor;
			_flashOverlay.DOFade(0, _targetKillTime).SetId(_tag);
		}
	}
}
