/*
 * Drives the cat's Animator through string triggers named after CatAnim values, and runs a
 * background loop that fires Idle at random intervals. Hits punch its position and tint each
 * direct child sprite toward _hurtColor and back to white. Init must run first to collect the
 * sprites and trigger names.
 */
using DG.Tweening;
using UnityEngine;
using MEC;
using System.Collections.Generic;

namespace TroubleCat
{
	public class CatManager : SingletonKTBehavior<CatManager>
	{
		public	Color 	_hurtColor	= Color.red;
		public	MinMax	_idleDelayTime;		// How long to wait before randomly idling. (sitting up, etc).
		public	float	_hurtTweenTime;
		public	float	_hurtPunchPower;
		public	float	_hurtPunchTime;

		private	Animator	_animator;
		private List<SpriteRenderer>	_spritesToTween;
		private	string		_tag;
		private	string		_idleTag;
		private	CatAnim[]	_allAnims;

		public enum CatAnim { Idle, Unhide, Hide, LevelShow, LevelHide, Attack, DoNothing };
		public void
		Init()
		{
			_allAnims	= (CatAnim[])EnumUtils.GetValues<CatAnim>();
			_tag		= Routines.GetTag(this,"catman");
			_idleTag	= Routines.GetTag(this,"catmanidle");
			_animator	= GetComponent<Animator>();
			_spritesToTween	= new List<SpriteRenderer>();
			foreach (Transform t in transform)
			{
				if (t.GetComponent<SpriteRenderer>()) _spritesToTween.Add(t.GetComponent<SpriteRenderer>());
			}

			// need to account for the "ledge" in the iipad aspect ratio.
			if (SingletonMonoBehavior<App>.instance._device.FatterThan(DeviceType.APPLE_IPHONE_LANDSCAPE)) transform.Translate(0,-0.5f,0);
		}
		public void
		Perform(CatAnim action)
		{
			// Idle is sent from IdleRoutine itself, so only other actions stop that loop; killing
			// it here for Idle would end the routine that made the call.
			if (action != CatAnim.Idle) Timing.KillCoroutines(_idleTag);
			foreach (CatAnim a in _allAnims)
			{
				// Clears each CatAnim trigger so one set earlier but not yet consumed cannot fire
				// after this action.
				_animator.ResetTrigger(a+"");
			}
			bool isAlt	= Random.value < 0.5f;
			_animator.SetBool("alt", isAlt);
			_animator.SetTrigger(action+"");

			// After these three actions the idle loop restarts, waiting 1.5 s before its first
			// random delay.
			if (action == CatAnim.Attack || action == CatAnim.LevelShow || action == CatAnim.Unhide)
			{
				StartIdling();
			}
		}
		public IEnumerator<float>
		TweenColor(SpriteRenderer ren)
		{
			ren.DOColor(_hurtColor,_hurtTweenTime).SetId(_tag);
			yield return Timing.WaitForSeconds(_hurtTweenTime);
			ren.DOColor(Color.white,_hurtTweenTime).SetId(_tag);
		}
		public void
		GetHit()
		{
			transform.DOPunchPosition(VectorUtils.GetRandomDirections() * _hurtPunchPower, _hurtPunchTime).SetId(_tag);
			foreach (SpriteRenderer ren in _spritesToTween)
			{
				// Each sprite reaches the hurt color after _hurtTweenTime and is back to white
				// after twice that.
				Timing.RunCoroutine(TweenColor(ren), _tag);
			}
		}
		private IEnumerator<float>
		IdleRoutine()
		{
			yield return Timing.WaitForSeconds(1.5f);
			_animator.SetTrigger(CatAnim.DoNothing + "");
			while (true)
			{
				float	time	= _idleDelayTime.GetRandom();
				yield return Timing.WaitForSeconds(time);
				Perform(CatAnim.Idle);
			}
		}
		public void
		StartIdling()
		{
			Timing.KillCoroutines(_idleTag);
			Timing.RunCoroutine(IdleRoutine(), _idleTag);
		}
	}
}
