/*
 * Bounces an object along a direction set by its z rotation plus _degreeOffset, easing out to
 * _bounceDist away and easing back, forever.
 */
using System.Collections.Generic;
using DG.Tweening;
using MEC;
using UnityEngine;

namespace TroubleCat
{
	public class ArrowBounce : KTBehavior
	{
		public	float			_bounceTime			= 1.0f;
		public	float			_bounceDist			= 0.1f;
		public	float			_degreeOffset;

		private	Vector3			_origPosition;
		private	string			_tag;
		public void Start()
		{
			_tag	= Routines.GetTag(this,"arrbou");
			Timing.RunCoroutine(Move(), _tag);
		}
		private IEnumerator<float> Move()
		{
			// The rest position is captured once when the routine starts, so every bounce returns
			// there; with the defaults one cycle takes 2 seconds and reaches 0.1 units out.
			_origPosition	= transform.localPosition;
			while (true)
			{
				Vector2	circlePos	= VectorUtils.GetUnitCirclePosition(transform.eulerAngles.z + _degreeOffset);
				Vector3	destination	= new Vector3(_origPosition.x + circlePos.x * _bounceDist, _origPosition.y + circlePos.y * _bounceDist, _origPosition.z);
				transform.DOLocalMove(destination, _bounceTime).SetEase(Ease.OutCubic).SetId(_tag);
				yield return Timing.WaitForSeconds(_bounceTime);
				transform.DOLocalMove(_origPosition, _bounceTime).SetEase(Ease.InCubic).SetId(_tag);
				yield return Timing.WaitForSeconds(_bounceTime);
			}
		}
	}
}
