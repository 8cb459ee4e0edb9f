/*
 * Drives tutorial overlays kept as named children of this object. Show fades a child's CanvasGroup
 * in or out under _tag. If the child has a TapHand, Show either plays the hand in place or, when a
 * DragFinish marker exists, loops a drag gesture from the sibling DragStart to DragFinish as a
 * coroutine under _dragTag. HideAll kills both tags and hides every direct child. Init must run
 * first so the tags exist and the CanvasImageAnimation components are set up.
 */
using System.Collections.Generic;
using DG.Tweening;
using MEC;
using UnityEngine;
using UnityEngine.UI;


namespace LivingRoom
{
	public class LRTutorialManager : SingletonKTBehavior<LRTutorialManager>
	{
		private string _tag;
		private string _dragTag;

		public void Init()
		{
			_tag = Routines.GetTag(this, "lrtutma");
			_dragTag = Routines.GetTag(this, "lrtutdt");

			var images = GetComponentsInChildren<CanvasImageAnimation>();
			foreach (var img in images)
			{
				// Each animation is initialized with its parent's name, which is the tutorial
				// child it belongs to.
				img.Init(img.transform.parent.name);	
			}
		}

		public void HideAll()
		{
			Routines.Kill(_tag);
			Routines.Kill(_dragTag);
			foreach (Transform t in transform) 
			{
				Show(t.name, false);
			}
		}

		public void Show(string tutObjName, bool state)
		{
			var tut = transform.Find(tutObjName);
			if (tut == null)
			{
				Debug.LogError("LRTM: No thing called: " + tutObjName);
				return;
			}
			var cg = tut.GetComponent<CanvasGroup>();
			float tarVal = state ? 1 : 0f;
			cg.DOFade(tarVal, 0.5f).SetId(_tag);

			var hand = tut.Find("TapHand");
			if (tut.Find("TapHand") != null)
			{
				var hca = hand.GetComponent<CanvasImageAnimation>();
				var dragFinishPoint = tut.Find("DragFinish");

				if (dragFinishPoint != null)
				{
					DoHand_Drag(dragFinishPoint, hca, state);
				}
				else
				{
					DoHand(hca, state);
				}
			}
		}

		private void DoHand(CanvasImageAnimation hand, bool state)
		{
			hand.Show(state);
			if (state)
				hand.Play();
		}

		private void DoHand_Drag(Transform finishPoint, CanvasImageAnimation hand, bool state)
		{
			var tar = finishPoint.GetComponent<RectTransform>();
			var start = finishPoint.parent.Find("DragStart").GetComponent<RectTransform>();
			var handT = hand.GetComponent<RectTransform>();

			// Killing _dragTag first keeps a single drag loop running. When hiding, the hand is
			// parked back at DragStart.
			Routines.Kill(_dragTag);
			if (state == false)
			{
				handT.anchoredPosition = start.anchoredPosition;
				hand.Show(false);
				return;
			}

			Timing.RunCoroutine(DragRoutine(start, tar, handT, hand), _dragTag);
		}

		private IEnumerator<float> DragRoutine(RectTransform startRT, 
			RectTransform finishRT, RectTransform handRT, CanvasImageAnimation hand)
		{
			float tick = 1.0f;

			var handImage = hand.GetComponent<Image>();
			// Loops until killed through _dragTag. One pass takes 3.5 s: a 1 s warm-up, a 1 s move
			// (tick), a 1 s reversed finish and 0.5 s hidden.
			while (true)
			{
				hand.Show(true);
				handImage.color = handImage.color.SetAlpha(1);
				// Alpha starts at 1 and fades to 0.5 during the warm-up, then fades back to 1
				// during the finish step.
				handImage.DOFade(0.5f, 1.0f).SetId(_dragTag);
				handRT.localPosition = startRT.localPosition;

				// reset hand with warm up 
				hand._reverse = false;
				hand._loops = 1;
				hand.Play();
				yield return Timing.WaitForSeconds(1.0f);

				// Move
				handRT.DOLocalMove(finishRT.localPosition, 
					tick, false).SetEase(Ease.InOutCubic).SetId(_dragTag);
				yield return Timing.WaitForSeconds(tick);

				// Fade and finish hand
				handImage.DOFade(1.0f, 1.0f).SetId(_dragTag);
				hand._reverse = true;
				hand._loops = 1;
				hand.Play();
				yield return Timing.WaitForSeconds(1.0f);

				hand.Show(false);
				yield return Timing.WaitForSeconds(0.5f);
			}
		}

	}
}
