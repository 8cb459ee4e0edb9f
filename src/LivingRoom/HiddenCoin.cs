/*
 * A coin hidden in the room. Clicking it shrinks it to nothing over 0.5 s. Only when that tween
 * completes is the goal counted, the item removed from the room stack and owned items, the stack
 * saved and the object destroyed. Observing it never moves the camera.
 */
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

namespace LivingRoom
{
	public class HiddenCoin : Observable
	{
		private string _shrinkCoinTag;

		public override void Init(RoomItem roomItem)
		{
			_shrinkCoinTag = Routines.GetTag(this, "hidden");

			base.Init(roomItem);
		}

		public override void OnClickedObservable()
		{
			transform.DOScale(Vector3.zero, 0.5f).SetEase(Ease.InBack).SetId(_shrinkCoinTag)
				.OnComplete(() =>
				{
					Goals.instance.Consume(DBKey.GOAL_ROOM_TAPPED_COUCH_COIN, 1);

					RoomStackVO.instance.RemoveObservable(this);
					RoomStackVO.instance._roomStack._ownedItems.Remove(_roomItem._ownedItem);
					RoomStackVO.instance.SaveStack(DBKey.ROOM_STACK);

					Destroy(gameObject);
				});
		}

		public override bool MoveCameraToObserve()
		{
			return false;
		}

	}
}
