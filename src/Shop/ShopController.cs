/*
 * Drives the shop room module. Begin initialises the shop model, view and tutorial, moves the
 * camera to the door, and starts the entrance routine plus a per-frame update that passes the
 * current viewing mode to the view. OnHitButton dispatches each shop button by name. A purchase
 * spends coins, runs BuyProductRoutine, then asks through a yes/no modal whether to use the item
 * now. A yes runs ExitShopRoutine, which picks the next room module and its parameters from the
 * exit reason and hands over to ModuleController. Coroutines run under separate tags so related
 * ones can be killed together.
 */
using System;

namespace Shop {
	using System.Collections.Generic;
	using DG.Tweening;
	using LivingRoom;
	using MEC;
	using UnityEngine;
	using UnityEngine.Events;

	public class ShopController : RoomModule<ShopController> {
		private string _tag;
		private string _exitTag;
		private string _categoryTag;
		private string _entranceTag;

		/// <summary>
		/// Tags must exist before the coroutines below start under them. The model is initialised
		/// first, and its current category and products feed the entrance routine.
		/// </summary>
		public override void Begin(RoomStateEvent e, bool debug) {
			base.Begin(e, debug);
			_entranceTag = Routines.GetTag(this, "shopen");
			_tag = Routines.GetTag(this, "shopcon");
			_exitTag = Routines.GetTag(this, "shopconex");
			_categoryTag = Routines.GetTag(this, "scateg");

			ShopModel.instance.Init(e);
			ShopView.instance.Init();
			ShopTutorialController.instance.Init();

			ShopView.instance.MoveCameraToTransform("World/Room/door_FocusPoint", 1f);
			ProductCategory initCategory = ShopModel.instance._currentCategory;
			IAPProduct[] products = ShopModel.instance.GetProductsForCategory(initCategory);

			Timing.RunCoroutine(ShopView.instance.EnterShopRoutine(initCategory, products), _entranceTag);
			Timing.RunCoroutine(TimeUtils.DoUpdate(OnEveryFrame, this), _tag);
		}

		public void OnShopReady() {
			ShopModel.instance._isShopReady = true;
			// There are three outcomes: the full shop tutorial if going to the shop is the next
			// step, the change-category lesson once a first cartridge was bought, and otherwise
			// the normal shopping UI.
			AppTutorialStep nextTutorial = TutorialTracker.instance.GetNextStep(GameScene.LivingRoom);
			bool shopTutorial = nextTutorial == AppTutorialStep.GO_SHOP;

			if (shopTutorial) {
				ShopTutorialController.instance.StartTutorial();
			}
			else {
				bool hasBoughtFirstCart = DB.GetPref<bool>(DBKey.BOUGHT_FIRST_CART, false);

				if (hasBoughtFirstCart && TutorialTracker.instance.CanConsume(AppTutorialStep.CHANGE_CATEGORY)) {
					ShopTutorialController.instance.Teach_ChangeCategory();
				}
				else {
					ShopView.instance.AdjustUIForState(ShopModel.instance._viewingMode, "canNowShop");
				}
			}
		}

		/// <summary>
		/// moveTime is the camera move duration returned by MoveCameraToTransform, so the waits
		/// below cover the move plus a margin.
		/// </summary>
		private IEnumerator<float> ExitShopRoutine(ExitShopReason reason, float moveTime = 1f) {
			ShopView.instance.CancelGreeting();
			Routines.Kill(_entranceTag);

			ChangeViewMode(ViewingMode.ACCORDION, "exiting");

			// In MEC this pauses until the next frame.
			yield return float.NegativeInfinity; // let buy routine do its thing, and then continue exit

			// The exit button and unknown reasons both fall back to the visitor module; an unknown
			// reason still changes module after logging.
			RoomStateType nextModule = RoomStateType.VISITOR;
			Dictionary<string, object> parms = new Dictionary<string, object>();

			if (reason == ExitShopReason.BOUGHT_GAME) {
				ShopView.instance.StopCat();
				nextModule = RoomStateType.CONSOLE;
				GameCartridge cart = ShopModel.instance.GetMostRecentlyBoughtGameCartridge();
				parms.Add("intention", "loadCartridge");
				parms.Add("chosenCartridge", cart);
				// E.g. a 0.5 s camera move waits 1.5 s before switching to the console.
				yield return Timing.WaitForSeconds(moveTime + 1);
			}
			else if (reason == ExitShopReason.HIT_EXIT_BUTTON) {
				parms.Add("startingPlace", "couch");
				// The view's exit routine must finish before the module change.
				yield return Timing.WaitUntilDone(ShopView.instance.ExitShopRoutine(reason), _exitTag);
			}
			else if (reason == ExitShopReason.BOUGHT_FURNITURE) {
				ShopView.instance.StopCat();
				nextModule = RoomStateType.FURNITURE;
				parms.Add("intention", "placeBoughtFurniture");
				parms.Add("ownedItemJustPurchased", ShopModel.instance._mostRecentlyBoughtOwnedItem);
				yield return Timing.WaitForSeconds(moveTime + 0.5f);
			}
			else {
				Debug.LogError("Don't know how to exit for reason " + reason);
			}

			ModuleController.instance.ChangeModule(new RoomStateEvent(nextModule, parms, "exitedShop_" + reason));
		} // ExitShopRoutine

		public void OnFocusedOnAccordionItem(Accordion3DObject obj) {
			// The cast throws InvalidCastException if the focused accordion object is not a
			// GameBoxManager.
			GameBoxManager gbm = (GameBoxManager)obj;
			ShopModel.instance.OnFocusedOnItem(gbm);
			ShopView.instance.OnFocusedOnItem(obj);
			ShopView.instance.ShowGameBoxUI(gbm);
		}

		public void OnHitButton(string name) {
			SoundLibrary.instance.PlaySound("button", 0.05f);
			ShopView.instance.CancelGreeting();

			if (name == "coinShop") {
				if (Purchases.instance._state == Purchases.State.READY) {
					var parms = new Dictionary<string, object> {
						{"showReason", Modal_CoinShop.ShowReason.SHOP_BUTT}
					};
					ModalManager.instance.ShowModal(ModalType.COIN_SHOP, null, parms);
					SoundLibrary.instance.PlaySound(new SoundParams(0.1f, 0.5f, "achievementClean"));
				}
				else {
					// Purchases are not ready yet, so show the init modal. Its PURCHASES_READY
					// response re-enters this branch to open the coin shop.
					ModalCallback cb = new ModalCallback();
					cb.AddListener((response, modal) => {
						if (response == AppModal.Response.PURCHASES_READY) {
							OnHitButton("coinShop");
						}
					});
					ModalManager.instance.ShowModal(ModalType.PURCHASE_INIT_MESSAGES, cb);
				}
			}
			else if (name == "exit") {
				// Killing first keeps only one exit routine running when the button is pressed
				// repeatedly.
				Routines.Kill(_exitTag);
				Timing.RunCoroutine(ExitShopRoutine(ExitShopReason.HIT_EXIT_BUTTON), _exitTag);
			}
			else if (name == "buy") {
				GameBoxManager gbm = ShopModel.instance._focusedProduct;

				// SpendCoins decides whether the price is affordable. On failure the coin shop
				// opens, going through the init modal if purchases are not ready.
				if (Wallet.instance.SpendCoins(gbm._product._coinPrice)) {
					SoundLibrary.instance.PlaySound("CaChing", 0.1f);
					Timing.RunCoroutine(BuyProductRoutine(gbm), _tag);
					ShopController.Done("HitBuyButton");
				}
				else {
					SoundLibrary.instance.PlaySound("CannotPlace", 0.1f);
					Debug.LogWarning("Not enough coins, showing coin shop.");
					OnHitButton("coinShop"); // launch coin shop
				}
			}
			else if (name == "closerLook") {
				ShopTutorialController.instance.Complete_Teach_BuyGame();
				GameBoxManager gbm = ShopModel.instance._focusedProduct;
			
				// Closer look only opens from the accordion, and the registered back action
				// returns there; the whoosh plays either way.
				if (ShopModel.instance._viewingMode == ViewingMode.ACCORDION) {
					ShopModel.instance._lookingCloselyAt = gbm;
					ChangeViewMode(ViewingMode.CLOSER_LOOK, "hitButton");
					ShopModel.instance.AddBackAction(() => {
						ChangeViewMode(ViewingMode.ACCORDION, "hitBack");
					});
				}

				SoundLibrary.instance.PlaySound(new SoundParams(1.1f, 0.5f, "CartWhoosh"));
			}
			else if (name == "look_rotate" || name == "look_zoom") {
				ShopView.instance.CloserLookButtonHit(name);

				if (name == "look_rotate") {
					SoundLibrary.instance.PlaySound(new SoundParams("Rotate90", 0.1f, 0.125f));
				}
			}
			else if (name == "changeCategory") {
				if (!ShopModel.instance._canChangeCategories) {
					return; // prevent double clicking race condition where you could change categories without advancing tutorial
				}

				// Range(1, 3) yields 1 or 2, picking Rummage1 or Rummage2.
				int whichSound = UnityEngine.Random.Range(1, 3); // exclusive at the top
				SoundLibrary.instance.PlaySound(new SoundParams("Rummage" + whichSound, 0.05f, 0.25f));
				ProductCategory nextCategory = ShopModel.instance.GetNextCategory();
				// Killing the previous category routine lets a new one replace it instead of
				// running alongside it.
				Routines.Kill(_categoryTag);
				IAPProduct[] products = ShopModel.instance.GetProductsForCategory(nextCategory);
				Timing.RunCoroutine(ShopView.instance.ShowCategoryRoutine(nextCategory, products), _categoryTag);
			}
			else if (name == "back") {
				ShopModel.instance.ConsumeBackAction();
				ShopTutorialController.instance.StopWaitingForExitButton();
				SoundLibrary.instance.PlaySound(new SoundParams(0.95f, 0.5f, "CartWhoosh"));
			}
			else {
				Debug.LogWarning("Don't know what to do with button : " + name);
			}
		} // OnHitButton

		public void ChangeViewMode(ViewingMode newMode, string state) {
			// The model is updated before the view, so anything the view reads from it sees the
			// new mode.
			ShopModel.instance._viewingMode = newMode;
			ShopView.instance.AdjustUIForState(newMode, state);
		}

		public override void OnEveryFrame() {
			ShopView.instance.OnEveryFrame(ShopModel.instance._viewingMode);
		} // OnEveryFrame

		/// <summary>
		/// Coins have already left the wallet in OnHitButton. This routine reports the purchase,
		/// starts the view's purchase routine, and after two seconds asks through a modal whether
		/// to use the item now. Furniture also counts toward a goal and first waits on
		/// ModuleController's achievement routine; games store the box as the latest purchase. Any
		/// other category gets no modal.
		/// </summary>
		private IEnumerator<float> BuyProductRoutine(GameBoxManager gbm) {
			KTAnalytics.instance.OnPurchase_UseCoins(gbm._product);
			ShopView.instance.AdjustUIForState(ShopModel.instance._viewingMode, "modal");
			TreasureBox.instance.SpendCoins(gbm._product._coinPrice, Wallet.instance._coinsInWallet);

			if (ShopModel.instance._currentCategory == ProductCategory.GAMES) {
				LivingRoomGame log = LivingRoomUtils.GetLivingRoomGameFromID(gbm._product._id);
				// Games get an owned cartridge built from the product id, and set the first-cart
				// pref that OnShopReady checks.
				OwnedCartridge cart = new OwnedCartridge(log);
				Timing.RunCoroutine(ShopView.instance.BuyProductRoutine(gbm, cart), _tag);
				DB.SetPref(DBKey.BOUGHT_FIRST_CART, true);
				LivingRoomGame lrLog = LivingRoomUtils.GetLivingRoomGameFromID(gbm._product._id);
				DemoManager.instance.CompleteDemo(lrLog);
			}
			else {
				Timing.RunCoroutine(ShopView.instance.BuyProductRoutine(gbm, null), _tag); // Furniture, Coins
			}

			ShopTutorialController.instance.Complete_Teach_BuyGame(); // buying our first product will trigger the complete buy game step, by marking that the first product was bought

			yield return Timing.WaitForSeconds(2f);

			ModalCallback cb = new ModalCallback();

			if (ShopModel.instance._currentCategory == ProductCategory.FURNITURE) {
				// The in-modal flag stays set until a Yes or No reaches the callback.
				ShopModel.instance._isInShopModal = true;
				KTAnalytics.instance.Event_BoughtFurniture(gbm._product._id);
				Goals.instance.Consume(DBKey.GOAL_ROOM_BUY_2_FURNITURE, 1);
				yield return Timing.WaitUntilDone(ModuleController.instance.WaitForAchievement(), _tag);
				cb.AddListener(PlaceNewFurnitureCallback);
				ModalManager.instance.ShowModal(ModalType.PLACE_FURNITURE_NOW_YES_NO, cb);
			}
			else if (ShopModel.instance._currentCategory == ProductCategory.GAMES) {
				ShopModel.instance._isInShopModal = true;
				ShopModel.instance._mostRecentlyPurchasedGame = gbm;
				KTAnalytics.instance.Event_BoughtGame(gbm._product._id);
				cb.AddListener(PlayNewGameCallback);
				ModalManager.instance.ShowModal(ModalType.PLAY_NEW_GAME_YES_NO, cb);
			}
		} // coroutine for buying a product from the shop

		/// <summary>
		/// Responses other than Yes or No are ignored. Both answers add the item to the room stack
		/// and save it. Yes exits to the furniture module to place it, while No moves the bought
		/// item into the treasure box and resumes shopping.
		/// </summary>
		private void PlaceNewFurnitureCallback(AppModal.Response response, AppModal modal) {
			if (response != AppModal.Response.NO && response != AppModal.Response.YES) {
				return;
			}

			Routines.Kill(_exitTag); // cancel potentially wrapping up more coins
			ShopModel.instance._isInShopModal = false;
			OwnedItem oi = ShopModel.instance._mostRecentlyBoughtOwnedItem;
			RoomStackVO.instance._roomStack._ownedItems.Add(oi);
			RoomStackVO.instance.SaveStack(DBKey.ROOM_STACK);

			if (response == AppModal.Response.YES) {
				ShopView.instance.MoveDummyFurnitureOffscreen(ShopModel.instance._mostRecentlyBoughtFurnitureTransform);
				// The returned camera move time sets how long ExitShopRoutine waits: the move time
				// plus 0.5 s.
				float time = ShopView.instance.MoveCameraToTransform("World/RoomStations/couch", .5f);
				ShopView.instance.SetLightIntensity(0);
				Timing.RunCoroutine(ExitShopRoutine(ExitShopReason.BOUGHT_FURNITURE, time), _exitTag);
			}
			else {
				ShopView.instance._view_mailcat.Speak(MailcatTopic.BOUGHT);
				var tr = ShopModel.instance._mostRecentlyBoughtFurnitureTransform;
				tr.SetLayerRecursively("3D_UI", true);
				tr.position = TreasureBox.instance._inFrontOfCamera;
				int totalFurnitureOwned = RoomStackVO.instance.GetTotalFurnitureOwned();
				int mostRecentlyBoughtItemWithThisNdx = RoomStackVO.instance.GetQuantityOwned(ShopModel.instance._mostRecentlyBoughtOwnedItem);
				TreasureBox.instance.AddFurnitureToBox(tr, ModuleModel.instance._mainCamera, totalFurnitureOwned, mostRecentlyBoughtItemWithThisNdx);
				ChangeViewMode(ViewingMode.ACCORDION, "shoppingAfterPurchase");
			}
		} // PlaceNewFurnitureCallBack

		/// <summary>
		/// Uses the same response filter as the furniture callback. The new cartridge goes to the
		/// shelf on either answer, and Yes exits to the console with that cartridge to load.
		/// </summary>
		private void PlayNewGameCallback(AppModal.Response response, AppModal modal) {
			if (response != AppModal.Response.NO && response != AppModal.Response.YES) {
				return;
			}

			ShopModel.instance._isInShopModal = false;
			Routines.Kill(_exitTag); // cancel potentially wrapping up more coins
			GameCartridge gc = ShopModel.instance.GetMostRecentlyBoughtGameCartridge();
			ShopView.instance.MoveNewCartridgeToShelf(gc);

			if (response == AppModal.Response.YES) {
				float time = ShopView.instance.MoveCameraToTransform("World/RoomStations/games", 0.5f);
				ShopView.instance.SetLightIntensity(0);
				Timing.RunCoroutine(ExitShopRoutine(ExitShopReason.BOUGHT_GAME, time), _exitTag);
			}
			else {
				ShopView.instance._view_mailcat.Speak(MailcatTopic.BOUGHT);
				ChangeViewMode(ViewingMode.ACCORDION, "shoppingAfterPurchase");
			}
		} // PlayNewGameCallback
	} // class ShopController
}
