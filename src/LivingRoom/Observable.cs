/*
 * Base behaviour for clickable room objects. Init records the room item, starting scale and
 * colliders, makes the coroutine tag and picks up any scene object named after this one plus
 * _FocusPoint. Highlight restarts HighlightRoutine under that tag; the routine toggles the
 * colliders and either scales the object back to normal or pulses it. Subclasses override
 * OnClickedObservable and MoveCameraToObserve, which by default do nothing and return true
 * respectively.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using LivingRoom;
using MEC;
using UnityEngine;

namespace LivingRoom
{
	public class Observable : KTBehavior
	{
		private string _tag;
		private float _outlineWidthStore;
		private Vector3 _originalScale;
		private Collider[] _colliders;

		public Transform _focusPoint;
		public RoomItem _roomItem;
		public GameCartridge _gameCartridge;
		[HideInInspector] public Transform _doorHinge;

		// props
		private float _outlineWidth
		{
			get { return _outlineWidthStore; }
			set { _outlineWidthStore = value; }
		}

		// methods
		public virtual void Init(RoomItem roomItem)
		{
			_roomItem = roomItem;
			_originalScale = transform.localScale;
			_colliders = GetComponents<Collider>();
			_tag = Routines.GetTag(this, "obs");

			var fp = GameObject.Find(transform.name + "_FocusPoint");
			if (fp != null)
			{
				_focusPoint = fp.transform;
			}
		}

		public override string ToString()
		{
			if (_roomItem == null)
				return "Observable: null roomItem on " + transform.GetHierarchyString();

			return "Observable: " + _roomItem._ownedItem.GetNickname();
		}

		public void Highlight(bool state, int ndx, float delay = 0.0f)
		{
			Routines.Kill(_tag);
			Timing.RunCoroutine(HighlightRoutine(state, ndx, delay), _tag);
		}

		public void PerformAction(string actionName)
		{
			print(("Observable: " + _roomItem._ownedItem.GetItemID() + " on GO " + gameObject.name + " didn't know how to " + actionName));
		}

		public virtual void OnClickedObservable()
		{
		}

		public virtual bool MoveCameraToObserve()
		{
			return true;
		}

		// Coroutines:
		public IEnumerator<float> HighlightRoutine(bool state, int ndx, float delay)
		{
			yield return Timing.WaitForSeconds(delay);

			// Colliders are enabled only while the object is highlighted.
			foreach (var c in _colliders)
			{
				c.enabled = state;
			}

			if (!state)
			{
				transform.DOScale(_originalScale, 0.5f).SetEase(Ease.OutBack).SetId(_tag);
				yield break;
			}

			// When turned on, it waits 2 s plus 0.1 s per ndx (ndx 3 gives 2.3 s), so items pulse
			// in turn. It then pulses twice: up to 1.1x over 0.25 s, back over 0.25 s, then a 10 s
			// rest.
			float sec = 0.25f;
			yield return Timing.WaitForSeconds(sec * 8.0f);
			yield return Timing.WaitForSeconds(ndx * 0.1f);

			for (int i = 0; i < 2; i++)
			{
				transform.DOScale(_originalScale * 1.1f, sec).SetEase(Ease.InOutCubic).SetId(_tag);
				yield return Timing.WaitForSeconds(sec);

				transform.DOScale(_originalScale, sec).SetEase(Ease.InOutCubic).SetId(_tag);
				yield return Timing.WaitForSeconds(sec * 40.0f);
			}
		}
	}
}
