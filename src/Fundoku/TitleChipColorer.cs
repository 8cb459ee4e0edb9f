/*
 * Cycles each child sprite through random colors from the view's chip palette, with one endless
 * coroutine per child. Every coroutine and tween uses one tag, so Stop ends them all.
 */
using UnityEngine;
using DG.Tweening;
using MEC;
using System.Collections.Generic;

namespace Fundoku
{
	public class TitleChipColorer : SingletonKTBehavior<TitleChipColorer>
	{
		private string _tag;
		private Color[] _colors;

		public void
		Init()
		{
			_tag	= Routines.GetTag(this, "titleChipColorer");
			_colors	= SingletonKTBehavior<SUView>.instance._chipColors;
			for (int i = 0; i < transform.childCount; i ++)
			{
				SpriteRenderer ren	= transform.GetChild(i).GetComponent<SpriteRenderer>();
				Timing.RunCoroutine(LerpColors(ren), _tag);
			}
		}
		private IEnumerator<float>
		LerpColors(SpriteRenderer s)
		{
			s.color	= _colors[Random.Range(0, _colors.Length)];
			int minTime	= 3;
			int maxTime	= 7;
			while (true)
			{
				// Integer Random.Range excludes the max, so each fade lasts 3 to 6 whole seconds,
				// and the wait adds one second of hold.
				float	time	= Random.Range(minTime,maxTime);
				Color	c		= _colors[Random.Range(0, _colors.Length)];
				s.DOColor(c, time).SetId(_tag);
				yield return Timing.WaitForSeconds(time + 1);
			}
		}
		public void
		Stop()
		{
			Timing.KillCoroutines(_tag);
			DOTween.Kill(_tag);
		}
	}
}
