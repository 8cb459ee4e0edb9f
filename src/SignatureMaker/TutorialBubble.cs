/*
 * Pops a tutorial speech bubble in or out by scale, then fades it a few seconds later. Init must
 * run first, because it records the laid-out scale and starts the bubble at zero. Stop kills every
 * tween under the bubble's tag.
 */
using DG.Tweening;
using MEC;
using UnityEngine;

namespace SignatureMaker
{
	public class TutorialBubble : KTBehavior
	{
		RectTransform _rt;
		CanvasGroup _group;
		Vector3 _initialScale;
		string _tag;

		public void Init()
		{
			_tag = Routines.GetTag(this, "tutbub");
			_rt = GetComponent<RectTransform>();
			_initialScale = _rt.localScale;
			_rt.localScale = Vector3.zero;

			_group = GetComponent<CanvasGroup>();
			_group.alpha = 1;
		}

		public void Show(bool state, bool immediately)
		{
			var dest = state ? _initialScale : Vector3.zero;
			if(immediately)
			{
				_rt.localScale = dest;
				return;
			}
			var dur = 0.25f;

			// X overshoots to 120%, dips to 90%, then settles on the target by 0.4375 s; Y runs
			// the same steps 0.125 s later, which makes a wobble.
			_rt.DOScaleX(dest.x * 1.2f, dur).SetEase(Ease.OutCubic).SetId(_tag);
			_rt.DOScaleX(dest.x * 0.9f, dur * 0.5f).SetEase(Ease.InOutCubic).SetDelay(dur).SetId(_tag);
			_rt.DOScaleX(dest.x, dur * 0.25f).SetEase(Ease.InOutCubic).SetDelay(dur * 1.5f).SetId(_tag);

			_rt.DOScaleY(dest.y * 1.2f, dur).SetEase(Ease.OutCubic).SetDelay(dur * 0.5f).SetId(_tag);
			_rt.DOScaleY(dest.y * 0.9f, dur * 0.5f).SetEase(Ease.InOutCubic).SetDelay(dur * 1.5f).SetId(_tag);
			_rt.DOScaleY(dest.y, dur * 0.25f).SetEase(Ease.InOutCubic).SetDelay(dur * 2).SetId(_tag);

			// Fade tweens a local copy and writes it on update; alpha is restored to full when
			// showing.
			if(state)
				_group.alpha = 1;
			var a = _group.alpha;
			// Four seconds after the call the bubble fades out over 0.5 s, whether it was shown or
			// hidden.
			DOTween.To(()=> a, x=> a = x, 0, 0.5f).OnUpdate(()=> {
				_group.alpha = a;
			}).SetDelay(4).SetId(_tag);
		}

		public void Stop()
		{
			Routines.Kill(_tag);
		}
	}
}
