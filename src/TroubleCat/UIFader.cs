/*
 * Fades a CanvasGroup with DOTween and keeps its interactable and raycast-blocking flags in step
 * with its alpha. Init snaps the group to alpha 0, and each FadeTo kills the previous fade through
 * the shared tag before starting its own.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace TroubleCat
{
	public class UIFader : KTBehavior
	{
		private CanvasGroup _group;
		private string _tag;
		public void Init()
		{
			this._group = this.GetComponent<CanvasGroup>();
			this._tag = Routines.GetTag(this, "uifa");
			this.FadeTo(0f, true, 1f, true);
		}
		public void OnFinishFade()
		{
			// Only an exact alpha of 0 turns interaction off; any other final alpha, for example
			// 0.5, leaves the group interactive.
			if (this._group.alpha == 0f)
			{
				this.InteractionOFF();
			}
			else
			{
				this.InteractionON();
			}
		}

		private void InteractionON()
		{ 
			this._group.interactable = true;
			this._group.blocksRaycasts = true;
		}
		private void InteractionOFF()
		{
			this._group.interactable = false;
			this._group.blocksRaycasts = false;
		}

		public void FadeTo(float newAlpha, bool immediately = false, float fadeTime = 1f, bool changeInteractionImmediately = true)
		{
			Routines.Kill(this._tag);
			if (changeInteractionImmediately)
			{
				// By default the flags are set as the fade starts, so a fade-out stops blocking
				// input at once. OnFinishFade sets them again from the final alpha either way.
				if (newAlpha == 0f) { this.InteractionOFF(); } else { this.InteractionON(); }
			}
			if (immediately)
			{
				this._group.alpha = newAlpha;
				this.OnFinishFade();
			}
			else
			{
                DOTween.To(()=> this._group.alpha, x=> this._group.alpha = x, newAlpha, fadeTime).OnComplete(this.OnFinishFade).SetId(this._tag);
			}
		}
	}
}
