using System.Collections.Generic;
using System.Linq;
using MEC;
using UnityEngine;
using UnityEngine.EventSystems;

namespace LivingRoom
{
	/// <summary>
	/// Furniture mode. "recover" rebuilds the saved room (furniture, shelves, cartridges) as the
	/// scene opens; "placeFurniture" opens the TreasureMenu of unplaced items; "placeBoughtFurniture"
	/// holds the item just bought. A held item goes onto the grid of the surface tapped after a
	/// yes/no modal; the box then stays closed, so a tapped placed item can be sent back to the box
	/// and any other tap opens the box again. Each change saves the stack.
	/// </summary>
	public class FurnitureController : RoomModule<FurnitureController>
	{
		private static TreasureMenu _initedMenu;
		private string _tag;
		private RoomItem _holding;
		private bool _boxOpen;
		private bool _inModal;

		public override void Begin(RoomStateEvent e, bool debug)
		{
			base.Begin(e, debug);
			_tag = Routines.GetTag(this, "furn");
			string intention = (string)e._parms["intention"];
			if (intention == "recover")
			{
				RecoverRoom();
				return;
			}

			// TreasureMenu.Init reads its shown layout, so it runs once per scene.
			if (_initedMenu != TreasureMenu.instance)
			{
				TreasureMenu.instance.Init();
				_initedMenu = TreasureMenu.instance;
			}
			foreach (RoomItem placed in RoomStackVO.instance._roomStack._placedItems)
			{
				placed.TurnCollider(true);
			}
			Timing.RunCoroutine(TimeUtils.DoUpdate(OnEveryFrame, this), _tag);

			if (intention == "placeBoughtFurniture")
			{
				OnSelectedItemFromBox((OwnedItem)e._parms["ownedItemJustPurchased"]);
				return;
			}
			if (TutorialTracker.instance.CanConsume(AppTutorialStep.FURNITURE_BOX))
			{
				TutorialTracker.instance.CompletedStep(AppTutorialStep.FURNITURE_BOX);
			}
			ShowBox(true);
		}

		private void RecoverRoom()
		{
			WorldDecorationSet saved = RoomStackVO.instance._roomStack._worldSettings;
			WorldDecorator.instance.ApplyWalls(saved);
			WorldDecorator.instance.ApplyWeather(saved);
			ModuleController.instance.CreateFurnitureFromRoomStack();
			int games = EnumUtils.GetValues<LivingRoomGame>().Count();
			GameShelfArea shelfArea = GameObject.Find("World/GameShelfArea").GetComponent<GameShelfArea>();
			RoomStackVO.instance._shelves = shelfArea.Init(games, 1, games);
			foreach (OwnedCartridge cart in RoomStackVO.instance._roomStack._ownedCartridges)
			{
				ModuleController.instance.AddGameCartridge(cart, true);
			}
		}

		public void OnSelectedItemFromBox(OwnedItem ownedItem)
		{
			ShowBox(false);
			RoomItem item = RoomItemFactory.instance.Make(ownedItem);
			// The held item lets taps through to the surfaces below it.
			item.TurnCollider(false);
			Hold(item);
		}

		public void HitTresureMenuCancelButton()
		{
			_boxOpen = false;
			ModuleController.instance.ChangeModule(new RoomStateEvent(
				RoomStateType.VISITOR,
				new Dictionary<string, object> { { "startingPlace", "couch" } },
				"closedTreasureMenu"));
		}

		public override void OnEveryFrame()
		{
			if (!Input.GetMouseButtonDown(0) || _inModal || _boxOpen || ModalManager.instance.HasActiveModal() ||
				UIUtils.IsPointerOverGameObject(EventSystem.current))
			{
				return;
			}

			RaycastHit hit = new RaycastHit();
			Ray ray = ModuleModel.instance._mainCamera.ScreenPointToRay(Input.mousePosition);
			RoomItem tapped = null;
			if (Physics.Raycast(ray, out hit))
			{
				tapped = RoomStackVO.instance._roomStack._placedItems.FirstOrDefault(x => x != _holding && x._colliders.Contains(hit.collider));
			}

			if (_holding == null)
			{
				if (tapped != null && !LivingRoomUtils.IsRootFurnitureObject(tapped._ownedItem._model))
				{
					AskToRemove(tapped);
				}
				else
				{
					ShowBox(true);
				}
				return;
			}

			bool onSurface = tapped != null && tapped._pointsOnTop.Length > 0 && tapped.SameAttachTypeAs(_holding);
			AskToPlace(onSurface ? tapped : null, onSurface ? ClosestPoint(tapped, hit.point) : 0);
		}

		private int ClosestPoint(RoomItem surface, Vector3 worldPoint)
		{
			Vector3 local = surface._transform.InverseTransformPoint(worldPoint);
			int closest = 0;
			for (int i = 1; i < surface._pointsOnTop.Length; i++)
			{
				if ((surface._pointsOnTop[i] - local).sqrMagnitude < (surface._pointsOnTop[closest] - local).sqrMagnitude)
				{
					closest = i;
				}
			}
			return closest;
		}

		/// <summary>
		/// The held item's first bottom point is set on the surface point tapped, then the player
		/// confirms a fit or, for no fit, chooses between trying again and giving it back to the box.
		/// </summary>
		private void AskToPlace(RoomItem surface, int ndx)
		{
			bool fits = surface != null && surface.CanAffixFurniture(_holding, ndx);
			if (surface != null)
			{
				Vector3 bottomOffset = _holding._transform.TransformPoint(_holding._pointsOnBottom[0]) - _holding._transform.position;
				_holding.MoveTo(surface._transform.TransformPoint(surface._pointsOnTop[ndx]) - bottomOffset);
			}

			ModalCallback cb = new ModalCallback();
			cb.AddListener((AppModal.Response r, AppModal m) => {
				if (fits && r == AppModal.Response.YES)
				{
					Place(surface, ndx);
				}
				else if (!fits && r == AppModal.Response.NO)
				{
					GiveBack();
				}
			});
			ModalManager.instance.ShowModal(fits ? ModalType.PLACE_FURNITURE_NOW_YES_NO : ModalType.CANNOT_PLACE_YES_NO, cb);
		}

		private void Place(RoomItem surface, int ndx)
		{
			surface.AffixFurniture(_holding, ndx, _holding._position);
			_holding.TurnCollider(true);
			RoomStackVO.instance._roomStack._placedItems.Add(_holding);
			if (RoomStackVO.instance.CanObserve(_holding))
			{
				ModuleController.instance.AddObservable(_holding);
			}
			RoomStackVO.instance.SaveStack(DBKey.ROOM_STACK);
			if (TutorialTracker.instance.CanConsume(AppTutorialStep.PLACE_FURNITURE))
			{
				TutorialTracker.instance.CompletedStep(AppTutorialStep.PLACE_FURNITURE);
			}
			Goals.instance.Consume(DBKey.GOAL_ROOM_PLACE_1_FURNITURE);
			Goals.instance.Consume(DBKey.GOAL_ROOM_PLACE_3_FURNITURE);
			Hold(null);
		}

		private void GiveBack()
		{
			OwnedItem ownedItem = _holding._ownedItem;
			Destroy(_holding._transform.gameObject);
			Hold(null);
			TreasureMenu.instance.ContinueSelectingFromTreasureMenu(ownedItem);
			ShowBox(true);
		}

		private void AskToRemove(RoomItem item)
		{
			ModalCallback cb = new ModalCallback();
			cb.AddListener((AppModal.Response r, AppModal m) => {
				if (r == AppModal.Response.YES)
				{
					Remove(item);
					RoomStackVO.instance.SaveStack(DBKey.ROOM_STACK);
				}
			});
			ModalManager.instance.ShowModal(ModalType.REMOVE_FURNITURE_YES_NO, cb);
		}

		/// <summary>
		/// Whatever stands on the item goes back to the box with it; it stays owned, so the box
		/// offers it again.
		/// </summary>
		private void Remove(RoomItem item)
		{
			List<RoomItem> placed = RoomStackVO.instance._roomStack._placedItems;
			foreach (string iid in item._attachedItemIIDs.ToArray())
			{
				RoomItem on = placed.Find(x => x._ownedItem.GetItemID() == iid);
				if (on != null)
				{
					Remove(on);
				}
			}
			foreach (RoomItem surface in placed.Where(x => x._attachedItemIIDs.Contains(item._ownedItem.GetItemID())).ToList())
			{
				surface.RemoveAffixedFurniture(item);
			}
			placed.Remove(item);
			Observable observable = item._transform.GetComponent<Observable>();
			if (observable != null)
			{
				RoomStackVO.instance.RemoveObservable(observable);
			}
			Destroy(item._transform.gameObject);
		}

		/// <summary>
		/// While an item is held, every surface of its kind shows its grid with the taken points
		/// marked, and the placing hint shows until the first placement.
		/// </summary>
		private void Hold(RoomItem item)
		{
			_holding = item;
			foreach (RoomItem placed in RoomStackVO.instance._roomStack._placedItems)
			{
				placed.ShowAttachPoints(item != null, item);
				if (item != null)
				{
					RoomItemUtils.MarkOccupiedPoints(placed);
				}
			}
			if (item != null && TutorialTracker.instance.CanConsume(AppTutorialStep.PLACE_FURNITURE))
			{
				LRTutorialManager.instance.Show(AppTutorialStep.PLACE_FURNITURE.ToString(), true);
			}
			else
			{
				LRTutorialManager.instance.HideAll();
			}
		}

		private void ShowBox(bool state)
		{
			_boxOpen = state;
			TreasureMenu.instance.Show(state);
		}

		public override void InModal(bool show)
		{
			_inModal = show;
		}

		public override void OnDestroyModule(RoomStateType newState)
		{
			if (_holding != null)
			{
				Destroy(_holding._transform.gameObject);
				Hold(null);
			}
			if (_boxOpen)
			{
				ShowBox(false);
			}
		}
	}
}
