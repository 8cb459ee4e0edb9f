/*
 * Holds the living-room save state as a singleton behaviour: a RoomStack of owned items, placed
 * items and owned cartridges, plus the Observable components currently selectable in the scene.
 * Init must run first. It restores the stack from DB, reads model names from the children of the
 * "living_room_items" scene object, may grant furniture and cartridges according to ModuleModel
 * flags, builds shop info and then adds demo cartridges. The other methods query or change that
 * stack and the Observable lists, and SaveStack writes the stack back as JSON under a DBKey.
 * OwnedItemComparer removes duplicate owned items when a stack is recovered.
 */
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using Newtonsoft.Json;
using UnityEngine;

namespace LivingRoom {
	public class RoomStackVO : SingletonKTBehavior<RoomStackVO> {

		/// <summary>
		/// The live state. Init replaces it with the recovered stack, and every save serializes
		/// GetSerializableObject of it rather than the object itself.
		/// </summary>
		public RoomStack _roomStack;
		/// <summary>
		/// Names of the children of living_room_items, with root furniture objects filtered out in
		/// Init.
		/// </summary>
		public List<string> _allModelNames;
		public Dictionary<string, RoomItemShopInfo> _allItemShopInfo;
		/// <summary>
		/// These three lists are recreated empty in Init, so anything registered before Init is
		/// dropped.
		/// </summary>
		public List<Observable> _selectableGames;
		public List<Observable> _selectableRoomItems;
		public List<Observable> _selectableShortcuts;
		public List<GameShelf> _shelves;
		[HideInInspector]
		public Vector3 _cartShelfRotation = new Vector3(0, 180, 0);

		/// <summary>
		/// Only the placed items are serialized here; owned items and cartridges are left out.
		/// </summary>
		public string GetSerializedStartingObjects() {
			List<RoomItem> placedItems = _roomStack.GetSerializableObject()._placedItems;
			print("GOT SERIALIZED STARTING OBJECTS: " + placedItems.Count);
			return (JsonConvert.SerializeObject(placedItems));
		}

		public void DumpSerializedStack() {
			RoomStack roomStackCopy = _roomStack.GetSerializableObject();
			string placedItems = JsonConvert.SerializeObject(roomStackCopy._placedItems);
			string ownedItems = JsonConvert.SerializeObject(roomStackCopy._ownedItems);
			print("PLACED:");
			print(placedItems);
			print("OWNED:");
			print(ownedItems);
		}

		/// <summary>
		/// RecoverSerializedStack must come first because the furniture and cartridge grants below
		/// write into the recovered stack. AddDemoCartsToStack runs last so it sees granted
		/// cartridges as owned.
		/// </summary>
		public void Init(DBKey key) {
			_selectableGames = new List<Observable>();
			_selectableRoomItems = new List<Observable>();
			_selectableShortcuts = new List<Observable>();
			_roomStack = RecoverSerializedStack(key);
			_allModelNames = new List<string>();
			foreach (Transform item in GameObject.Find("living_room_items").transform) {
				_allModelNames.Add(item.name);
			}

			// Removing root objects here keeps them out of the granted furniture, the shop model
			// names and the shop info.
			_allModelNames = _allModelNames.Where(x => !LivingRoomUtils.IsRootFurnitureObject(x)).ToList();
			// Owned items are replaced, not merged: whatever was recovered is discarded for one
			// OwnedItem per model id.
			if (ModuleModel.instance._haveAllFurniture) {
				List<OwnedItem> furnitureList = new List<OwnedItem>();
				for (int i = 0; i < _allModelNames.Count; i++) {
					string id = LivingRoomUtils.GetIDFromFurnitureModel(_allModelNames[i]);
					// With _showOnlyWallFurniture set, only ids containing "wall_" are granted.
					if (ModuleModel.instance._showOnlyWallFurniture && !id.Contains("wall_")) {
						continue;
					}
					furnitureList.Add(new OwnedItem(id));
				}
				_roomStack._ownedItems = furnitureList;
			}
			Shop.IAPProducts.SetFurnitureModelNames(RoomStackVO.instance._allModelNames.ToArray());
			// The shop's view of each model, keyed by its full furniture id and measured from the
			// factory's templates, so RoomItemFactory.Init must have run.
			_allItemShopInfo = new Dictionary<string, RoomItemShopInfo>();
			foreach (string model in _allModelNames) {
				RoomItemAttachType type = RoomItemFactory.instance.GetAttachType(model);
				Vector2 dims = RoomItemFactory.instance.GetDimensionsForShopInfo(model, type);
				_allItemShopInfo[LivingRoomUtils.GetIDFromFurnitureModel(model)] = new RoomItemShopInfo { _type = type, _dimensions = dims, _modelName = model, _size = RoomItemUtils.GetFurnitureSize(dims) };
			}


			LivingRoomGame[] cartsToGiveUser = (LivingRoomGame[])EnumUtils.GetValues<LivingRoomGame>();
			if (ModuleModel.instance._unlockAllGames || ModuleModel.instance._oneGameNotPurchased) {
				// The first enum value is dropped so that game stays ungranted; with three values,
				// only the second and third are added.
				if (ModuleModel.instance._oneGameNotPurchased) {
					List<LivingRoomGame> copy = cartsToGiveUser.ToList();
					copy.RemoveAt(0);
					cartsToGiveUser = copy.ToArray();
				}
				foreach (LivingRoomGame game in cartsToGiveUser)
				{
					bool have = false;
					// Any existing cartridge for the game counts, demo or not, so an existing
					// entry and its _isDemo flag are left as they are.
					foreach (OwnedCartridge item in _roomStack._ownedCartridges) {
						if (item._game == game) {
							have = true;
						}
					}
					if (!have) {
						_roomStack._ownedCartridges.Add(new OwnedCartridge(game));
					}
				}
			}
			AddDemoCartsToStack();
		}

		/// <summary>
		/// Linear scan in which the first match wins. It logs an error and returns null when no
		/// selectable game matches.
		/// </summary>
		public GameCartridge FindCartridge(LivingRoomGame game) {
			foreach (Observable selectableGame in _selectableGames) {
				if (selectableGame._gameCartridge._game == game) {
					return selectableGame._gameCartridge;
				}
			}
			Debug.LogError("Could not find cart associated with game: "+game);
			return null;
		}

		// Return true if we found the game's demo copy that was potentially owned, and removed it
		public bool RemoveDemoCartridge(OwnedCartridge newlyOwned, bool destroyObj = true) {
			int ownedBefore = _roomStack._ownedCartridges.Count;
			_roomStack._ownedCartridges = _roomStack._ownedCartridges.Where(x => x._game != newlyOwned._game).ToList();
			// An unchanged count means no cartridge for that game was in the stack.
			if (ownedBefore == _roomStack._ownedCartridges.Count) { //Not actually owned
				return false;
			}

			// Scans from the end, so RemoveAt cannot shift entries that have not been visited yet.
			for (int i = _selectableGames.Count-1; i >= 0; i--) {
				LivingRoomGame selectableGame = _selectableGames[i]._gameCartridge._game;
				if (selectableGame == newlyOwned._game) {
					if (destroyObj) {
						Destroy(_selectableGames[i].gameObject);
					}
					_selectableGames.RemoveAt(i);
					return true;
				}
			}
			// By this point the owned entries have already been removed, yet the method still
			// returns false.
			Debug.LogError("Had a game that was owned, but not selectable. So only removed the owned one? This should never happen, though.");
			return false;
		}

		/// <summary>
		/// Adds one cartridge for each game that is neither owned nor has a completed demo. It is a
		/// full copy when _unlockAllGames is set, otherwise a demo. A game whose demo is completed
		/// and that is not owned gets nothing.
		/// </summary>
		void AddDemoCartsToStack() {
			LivingRoomGame[] all = EnumUtils.GetValues<LivingRoomGame>().ToArray();
			List<LivingRoomGame> ownedGames = new List<LivingRoomGame>();
			foreach (OwnedCartridge cart in RoomStackVO.instance._roomStack._ownedCartridges) {
				ownedGames.Add(cart._game);
			}
			for (int i = 0; i < all.Length; i++) {
				bool haveNotCompletedDemo = !DemoManager.instance.HaveCompletedDemo(all[i]);
				bool ownsCopy = ownedGames.Contains(all[i]);
				bool canAddDemo = haveNotCompletedDemo && !ownsCopy;
				if (canAddDemo) {
					OwnedCartridge newCart = new OwnedCartridge(all[i]);
					if (ModuleModel.instance._unlockAllGames) {
						newCart._isDemo = false;
					}
					else {
						newCart._isDemo = true;
					}
					RoomStackVO.instance._roomStack._ownedCartridges.Add(newCart);
				}
			}
		}

		/// <summary>
		/// Ids of the furniture products the shop lists as bought with coins.
		/// </summary>
		public List<string> GetAllFurnitureIDs() {
			List<string> ids = new List<string>();
			foreach (Shop.IAPProduct iapProduct in Shop.IAPProducts.GetFurnitureBoughtWith_COINS()) {
				ids.Add(iapProduct._id);
			}
			return ids;
		}

		/// <summary>
		/// Compares each shop id against every owned item's _id, so its cost grows with both list
		/// sizes.
		/// </summary>
		public List<string> GetUnownedFurnitureIDs() {
			List<string> allValidFurniture = GetAllFurnitureIDs();
			List<string> unowned = new List<string>();
			foreach (string id in allValidFurniture) {
				bool owns = false;
				foreach (OwnedItem owned in RoomStackVO.instance._roomStack._ownedItems) {
					if (owned._id == id) {
						owns = true;
					}
				}
				if (!owns) {
					unowned.Add(id);
				}
			}
			return unowned;
		}

		/// <summary>
		/// A game counts as purchased only through a cartridge that is not a demo, so games held
		/// only as demos are listed here.
		/// </summary>
		public Shop.IAPProduct[] GetUnpurchasedGames() {
			List<Shop.IAPProduct> unpurchasedGames = new List<Shop.IAPProduct>();
			LivingRoomGame[] allGames = (LivingRoomGame[])EnumUtils.GetValues<LivingRoomGame>();
			foreach (LivingRoomGame game in allGames) {
				bool have = false;
				foreach (OwnedCartridge cart in RoomStackVO.instance._roomStack._ownedCartridges) {
					if (cart._game == game && !cart._isDemo) {
						have = true;
					}
				}
				Shop.IAPProduct prod = Shop.IAPProducts.MakeGameProduct(game);
				if (!have && !unpurchasedGames.Contains(prod)) {
					unpurchasedGames.Add(prod);
				}
			}
			return unpurchasedGames.ToArray();
		}

		/// <summary>
		/// Counts owned items whose model is not a root furniture object.
		/// </summary>
		public int GetTotalFurnitureOwned() {
			return _roomStack._ownedItems.Where(x => !LivingRoomUtils.IsRootFurnitureObject(x._model)).ToArray().Length;
		}

		/// <summary>
		/// Collects the non-root owned items and destroys each scene observable whose item ID
		/// matches one of them. It then strips the non-root entries from the placed list, and from
		/// the owned list as well unless _haveAllFurniture is set.
		/// </summary>
		public void CleanRoomExceptForRootItems() {
			List<OwnedItem> nonRootItems = new List<OwnedItem>();
			for (int i = 0; i < _roomStack._ownedItems.Count; i++) {
				if (!LivingRoomUtils.IsRootFurnitureObject(_roomStack._ownedItems[i]._model)) {
					nonRootItems.Add(_roomStack._ownedItems[i]);
				}
			}
			for (int i = _selectableRoomItems.Count-1; i >= 0; i--) {
				bool isNonRootObject = false;
				RoomItem item = _selectableRoomItems[i]._roomItem;
				// Observables created without a room item, such as those from AddObservable(go)
				// with no item, are skipped.
				if (item == null) {
					continue;
				}
				string itemID = item._ownedItem.GetItemID();
				for (int j = 0; j < nonRootItems.Count; j++) {
					string nonRootID = nonRootItems[j].GetItemID();
					if (itemID == nonRootID)
						isNonRootObject = true;
				}
				if (isNonRootObject) {
					Destroy(_selectableRoomItems[i].gameObject);
					_selectableRoomItems.RemoveAt(i);
				}
			}
			if (!ModuleModel.instance._haveAllFurniture) {//If we have all furniture but keep cleaning the room, we actually want to leave that alone.
				_roomStack._ownedItems = _roomStack._ownedItems.Where(x => LivingRoomUtils.IsRootFurnitureObject(x._model)).ToList();
			}
			// The placed list is cut down to root items whether or not _haveAllFurniture is set.
			_roomStack._placedItems = _roomStack._placedItems.Where(x => LivingRoomUtils.IsRootFurnitureObject(x._ownedItem._model)).ToList();
		}

		public bool CanObserve(RoomItem item) {
			// Models whose name contains "Root_" are never observable.
			if (item._ownedItem._model.Contains("Root_")) {
				return false;
			}
			return true;
		}

		/// <summary>
		/// Matches on GameObject name with the first hit winning. It logs an error and returns null
		/// when nothing matches.
		/// </summary>
		public Observable GetObservable(string goName) {
			foreach (Observable item in _selectableRoomItems) {
				if (item.transform.name == goName) {
					return item;
				}
			}
			Debug.LogError("No observable in room items called "+ goName);
			return null;
		}

		/// <summary>
		/// Needs an observable named like the switch that carries a room item. The switch's current
		/// hex colour goes to every placed item with that item ID, and then the stack is saved
		/// under ROOM_STACK.
		/// </summary>
		public void SaveLightState(ObservableLightSwitch ols) {
			Observable o = GetObservable(ols.gameObject.name);
			string roomItemID = o._roomItem._ownedItem.GetItemID();
			foreach (RoomItem roomItem in _roomStack._placedItems) {
				if (roomItem._ownedItem.GetItemID() == roomItemID) {
					// The error is only logged; the colour is still written.
					if (!roomItem.HasLight()) {
						Debug.LogError("Tried to save something as a light that had no light?");
					}
					roomItem._lightHex = ols.GetCurrentHexColor();
				}
			}
			SaveStack(DBKey.ROOM_STACK);
		}

		public void RemoveObservable(Observable o) {
			_selectableRoomItems.Remove(o);
		}

		public Observable AddObservable(RoomItem roomItem) {
			return AddObservable(roomItem._transform.gameObject, roomItem);
		}

		/// <summary>
		/// roomItem may be null, and such observables are later skipped by
		/// CleanRoomExceptForRootItems.
		/// </summary>
		public Observable AddObservable(GameObject go, RoomItem roomItem = null) {
			Observable o = go.AddComponent<Observable>();
			o.Init(roomItem);
			_selectableRoomItems.Add(o);
			return o;
		}

		/// <summary>
		/// Shortcuts go into their own list with no room item, so room cleaning never touches them.
		/// </summary>
		public void AddShortcut(GameObject item) {
			Observable o = item.AddComponent<Observable>();
			o.Init(null);
			_selectableShortcuts.Add(o);
		}

		/// <summary>
		/// Matches on the instance ID from GetItemID, not on the model, and returns null when
		/// nothing matches.
		/// </summary>
		public OwnedItem FindOwnedItemInstance(string instanceID) {
			foreach (OwnedItem i in _roomStack._ownedItems) {
				if (i.GetItemID() == instanceID) {
					return i;
				}
			}
			print("Couldn't find owned item matching modelName: "+instanceID);
			return null;
		}

		/// <summary>
		/// Groups the owned items and returns the size of the group whose first item shares this
		/// _id. It falls back to 1 when no group matches, for example for an item that is not in
		/// the owned list.
		/// </summary>
		public int GetQuantityOwned(OwnedItem ownedItem) {
			List<List<OwnedItem>> itemCategories = LivingRoomUtils.SortOwnedItemsIntoCategories(RoomStackVO.instance._roomStack._ownedItems);
			foreach (List<OwnedItem> category in itemCategories) {
				// Assumes no category list is empty, since category[0] would throw.
				string id = category[0]._id;
				if (id == ownedItem._id) {
					return category.Count;
				}
			}
			return 1;
		}

		/// <summary>
		/// The debug print fires when either the furniture or the purchase debug flag is set.
		/// </summary>
		public void SaveStack(DBKey key) {
			string roomStackStr = JsonConvert.SerializeObject(_roomStack.GetSerializableObject());
			DB.SetPref(key, roomStackStr);
			if (ModuleModel.instance._debugFurniture || App.instance._debugPurchases) {
				print("SAVED ROOM: "+ RoomStackVO.instance._roomStack+" to "+key);
			}

		}

		public RoomStack RecoverSerializedStack(DBKey key) {
			// A missing pref is read as string.Empty. Whenever deserialization yields null, a
			// fresh stack is built instead.
			string serializedStack = DB.GetPref(key, string.Empty);
			if (ModuleModel.instance._debugFurniture) {
				print("RECOVERED "+key+": "+serializedStack);
			}
			RoomStack stack = JsonConvert.DeserializeObject<RoomStack>(serializedStack);
			if (stack == null) {
				if (ModuleModel.instance._debugFurniture) {
					print("Recovered roomstack, but had none. Making a new one with UUID.");
				}
				// A new stack is seeded with the device's unique identifier.
				stack = new RoomStack(SystemInfo.deviceUniqueIdentifier);
			}
			// Owned items that repeat the same item ID collapse to their first occurrence, keeping
			// list order.
			stack._ownedItems = stack._ownedItems.Distinct<OwnedItem>(new OwnedItemComparer()).ToList();
			if (ModuleModel.instance._debugFurniture || App.instance._debugPurchases) {
				print("RECOVERED ROOM: From "+key+" --> " + stack);
			}
			return stack;
		}

		/// <summary>
		/// Returns owned items whose item ID matches no placed item, keeping the owned order.
		/// </summary>
		public List<OwnedItem> GetUnplacedRoomItems() {
			List<OwnedItem> unplaced = new List<OwnedItem>();
			foreach (OwnedItem owned in _roomStack._ownedItems) {
				bool placed = false;
				string instanceName = owned.GetItemID();
				foreach (RoomItem item in _roomStack._placedItems) {
					if (item._ownedItem.GetItemID() == instanceName) {
						placed = true;
					}
				}
				if (!placed) {
					unplaced.Add(owned);
				}
			}
			return unplaced;
		}



	}

}

/// <summary>
/// Two items are merged only when their _serial hash codes agree and GetItemID returns the same
/// string.
/// </summary>
class OwnedItemComparer : IEqualityComparer<LivingRoom.OwnedItem> {
    public bool Equals(LivingRoom.OwnedItem x, LivingRoom.OwnedItem y)
    {
        return x.GetItemID() == y.GetItemID();
    }

    public int GetHashCode(LivingRoom.OwnedItem owned)
    {
        return owned._serial.GetHashCode();
    }
}
