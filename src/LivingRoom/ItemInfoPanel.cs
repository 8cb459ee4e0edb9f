/*
 * Info panel for an owned item. Init must run first to build the hider and find the Text
 * localizer. Show fills in the item's info text, counts toward the inspect goal and reveals the
 * panel, while Hide conceals it.
 */
using UnityEngine;

namespace LivingRoom
{
	public class ItemInfoPanel : KTBehavior
	{
		private ButtonHider _hider;
		private KTLocalize _localizer;

		public void Init()
		{
			_hider = new ButtonHider("MapCanvas/ItemInfoPanel", new Vector2(0, -30), this, shouldDisableInteractivity:true);
			_localizer = transform.Find("Text").GetComponent<KTLocalize>();
		}

		public void Show(OwnedItem ownedItem)
		{
			_localizer.UpdateText(ownedItem.GetInfoString(), true);
			Goals.instance.Consume(DBKey.GOAL_ROOM_INSPECT_3_ITEMS);
			_hider.Show(true, 1f, false);
		}

		public void Hide()
		{
			_hider.Show(false, 0f, false);
		}

	}
}
