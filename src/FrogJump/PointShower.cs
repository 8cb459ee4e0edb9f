/*
 * Shows a floating text popup. Over one second it moves to yDist while its text and "back" sprite
 * fade in, then it fades out in the last tenth and destroys itself. With randomColors it also
 * recolours the text every 0.1 s in a tagged coroutine. SelfDestruct kills that coroutine before
 * destroying the object.
 */
using UnityEngine;
using DG.Tweening;
using MEC;
using System.Collections.Generic;
using TMPro;

namespace FrogJump
{
	public class PointShower : KTBehavior
	{
		private float _timeForWholeEffect = 1;
		private string _tag;
		private bool _randomizeColors;

		public void Init(float yDist, string toShow, bool randomColors = false)
		{
			Transform background = transform.Find("back");
			SpriteRenderer back = background.GetComponent<SpriteRenderer>();
			_tag = Routines.GetTag(this, "pointshower");
			_randomizeColors = randomColors;

			transform.DOMoveY(yDist, _timeForWholeEffect).SetEase(Ease.OutQuint).SetId(_tag);
			TextMeshPro m = GetComponent<TextMeshPro>();
			m.text = toShow;
			Color changing = new Color(Bright(),Bright(),Bright(),1);
			changing.a = 0;

			back.DOFade(1, _timeForWholeEffect*0.25f).SetId(_tag);
			m.DOFade(1, _timeForWholeEffect*0.25f);
			// The fade-out starts at 0.9 s and lasts 0.1 s, so SelfDestruct runs at the 1 s mark.
			m.DOFade(0, _timeForWholeEffect*0.1f).SetDelay(_timeForWholeEffect*0.9f).OnComplete(SelfDestruct).SetId(_tag);
			back.DOFade(0, _timeForWholeEffect*0.1f).SetDelay(_timeForWholeEffect*0.9f).SetId(_tag);
			if (_randomizeColors)
			{
				Timing.RunCoroutine(RandomizeColors(m), _tag);
			}
		}

		private void SelfDestruct()
		{
			Timing.KillCoroutines(_tag);
			Destroy(gameObject);
		}

		private float Bright()
		{
			return Random.value*0.6f+0.4f;
		}

		private IEnumerator<float> RandomizeColors(TextMeshPro m)
		{
			while(true)
			{
				yield return Timing.WaitForSeconds(0.1f);
				// The current alpha is kept, so the random colours still follow the fade tweens.
				m.color = new Color(Random.value,Random.value,Random.value, m.color.a);
			}
		}
	}
}
