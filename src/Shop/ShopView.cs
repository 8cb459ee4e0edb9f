/*
 * Drives the shop scene's presentation. Init wires up the canvas, camera, light, button hiders and
 * the mailcat, accordion and closer-look views. MEC coroutines then sequence the door, cat, light
 * and product animations for entering, changing category, buying and leaving. Tweens and routines
 * carry per-instance tags, so groups such as door moves, camera moves and the greeting can be
 * stopped on their own. ShopModel flags steer the flow: _canChangeCategories stays false during a
 * category swap, _inShopTutorial narrows the visible UI, and _mailCatSaidHello decides whether a
 * goodbye is spoken. Init must run before anything else, because the views, hiders, camera and
 * light are resolved there.
 */
using UnityEngine;
using System.Collections.Generic;
using MEC;
using DG.Tweening;
using LivingRoom;

/*
 * ShopView
 * 
 * Responsible for handling all of the animations and display functionality
 * for the shop scene.
 */

namespace Shop
{
	public class ShopView : SingletonKTBehavior<ShopView>
	{
		private ShopAccordionView _view_accordion;
		  private ShopCloserLookView _view_closerLook;
		  [HideInInspector] public MailCatController _view_mailcat;

		/// <summary>
		/// Boxes shown for the current category; ExitShopRoutine destroys each one,
		/// ShowCategoryRoutine resets the array to empty for an empty category, and OnFocusedOnItem
		/// treats every element as a GameBoxManager.
		/// </summary>
		public Accordion3DObject[] _gameBoxManagers;

		[HideInInspector] public Camera _mainCamera;
		[HideInInspector] public RectTransform _shopCanvas;

		public Light _shopLight;

		/// <summary>
		/// Separate tags let door tweens, camera tweens, general tweens and the greeting routine be
		/// addressed or killed independently of one another.
		/// </summary>
		private string _doorTag;
		private string _cameraMoveTag;
		private string _tag;
		private string _greetingTag;

		[HideInInspector] public ButtonHider _hider_lookButtonAccordion;
		[HideInInspector] public ButtonHider _hider_exitShopButton;
		[HideInInspector] public ButtonHider _hider_guidedTourMap;
		[HideInInspector] public ButtonHider _hider_buyButton;
		[HideInInspector] public ButtonHider _hider_backButtonCloserLook;
		[HideInInspector] public ButtonHider _hider_coinShopButton;
		[HideInInspector] public ButtonHider _hider_categoryButtons;
		[HideInInspector] public ButtonHider _hider_lookZoom;
		[HideInInspector] public ButtonHider _hider_lookRotate;
		[HideInInspector] public ButtonHider _hider_yourCoinCounter;

		public void Init()
		{
			// Tags are fetched first because later setup and every animation method attach tweens
			// or routines to them.
			_doorTag = Routines.GetTag(this, "shdoor");
			_cameraMoveTag = Routines.GetTag(this, "shmca");
			_tag = Routines.GetTag(this, "shvi");
			_greetingTag = Routines.GetTag(this, "shgree");

			_shopCanvas = transform.Find("ShopCanvas").GetComponent<RectTransform>();
			// Each hider wraps one canvas child by path with a per-button offset vector;
			// AdjustUIForState toggles them all.
			_hider_lookButtonAccordion = new ButtonHider("ShopCanvas/LookButtonAccordion", new Vector2(0, -30), this, true);
			_hider_exitShopButton = new ButtonHider("ShopCanvas/ExitShopButton", new Vector2(0, 30), this, true);
			_hider_guidedTourMap = new ButtonHider("ShopCanvas/NodeMap", new Vector2(0, -40), this, true);
			_hider_buyButton = new ButtonHider("ShopCanvas/BuyButton", new Vector2(0, -30), this, true);
			_hider_backButtonCloserLook = new ButtonHider("ShopCanvas/BackButtonCloserLook", new Vector2(0, 30), this, true);
			_hider_coinShopButton = new ButtonHider("ShopCanvas/CoinShopButton", new Vector2(0, 30), this, true);
			_hider_categoryButtons = new ButtonHider("ShopCanvas/CategoryButton", new Vector2(0, 30), this, true);
			_hider_lookZoom = new ButtonHider("ShopCanvas/LookZoom", new Vector2(30, 0), this, true);
			_hider_lookRotate = new ButtonHider("ShopCanvas/LookRotate", new Vector2(30, 0), this, true);
			_hider_yourCoinCounter = new ButtonHider("ShopCanvas/YourCoinCounter", new Vector2(0, 30), this, true);

			Canvas shopCanvas = _shopCanvas.GetComponent<Canvas>();
			shopCanvas.worldCamera = ModuleModel.instance._uiCamera;
			shopCanvas.planeDistance = 1;

			_mainCamera = ModuleModel.instance._mainCamera;

			_view_mailcat = transform.Find("Mailcat").GetComponent<MailCatController>();
			_view_accordion = GetComponent<ShopAccordionView>();
			_view_closerLook = GetComponent<ShopCloserLookView>();

			// Child views are initialised only after all references are found, since their Init
			// may use this view's hiders and camera.
			_view_mailcat.Init();
			_view_accordion.Init();
			_view_closerLook.Init();

			_gameBoxManagers = new Accordion3DObject[] {};

			_shopLight = transform.Find("ShopLight").GetComponent<Light>();
			// The light starts dark so EnterShopRoutine can fade it up to 1 as the shop opens.
			_shopLight.intensity = 0;
		}

		public IEnumerator<float> ShowCategoryRoutine(ProductCategory cat, IAPProduct[] productsToShow)
		{
			// Category changes stay locked until the bag and category-button animations finish,
			// which stops overlapping swaps.
			ShopModel.instance._canChangeCategories = false;

			_view_mailcat.Animate(MailcatAnim.closebag);
			_view_accordion.HideCurrentCategory();
			_view_accordion.ChangeCategoryButtonsTo(cat);

			// Two half-second waits give the cat time to close the bag and then show it again
			// before the new products appear.
			yield return Timing.WaitForSeconds(0.5f);
			_view_mailcat.Animate(MailcatAnim.showbag);
			yield return Timing.WaitForSeconds(0.5f);

			bool emptyCategory = productsToShow.Length == 0;

			if(emptyCategory)
			{
				_view_mailcat.Speak(MailcatTopic.CATEGORY_EMPTY_CATEGORY);
				_view_accordion.ShowEmptyMessage();
				// GameBoxManager[] is assigned to the Accordion3DObject[] field through array
				// covariance, leaving no boxes for exit or focus handling.
				_gameBoxManagers = new GameBoxManager[] {};
			}
			else
			{
				_view_accordion.ShowProductCategory(cat, productsToShow, false);

				if(cat == ProductCategory.FURNITURE)
				{
					_view_mailcat.Speak(MailcatTopic.CATEGORY_CHANGE_FURNITURE);
				}
				else
				{
					_view_mailcat.Speak(MailcatTopic.CATEGORY_CHANGE_GAMES);
				}
			}

			yield return Timing.WaitForSeconds(0.5f);

			// A float.NegativeInfinity yield waits one frame in MEC, so this polls until the
			// category buttons stop animating.
			while(CategoryButtonAnimator.instance._animating)
			{
				yield return float.NegativeInfinity;
			}

			ShopModel.instance._canChangeCategories = true;
		}

		public void ShowGameBoxUI(GameBoxManager man)
		{
			_view_accordion.ShowGameBoxUI(man);
		}

		public void HideGameBoxUI()
		{
			_view_accordion.HideGameBoxUI();
		}

		public void SetLightIntensity(float newIntensity)
		{
			// One-second intensity tween tagged with the general tag, e.g. fading from 0 to 1 on
			// entry and back to 0 on exit.
			_shopLight.DOIntensity(newIntensity, 1).SetId(_tag);
		}

		public IEnumerator<float> EnterShopRoutine(ProductCategory cat, IAPProduct[] productsToShow)
		{
			yield return Timing.WaitForSeconds(0.5f);
			SetLightIntensity(1);

			// Fast path: skip the door and walk-in, place the cat at idle at once, show products
			// without animating, and report ready after one second.
			if(ModuleModel.instance._fastAnimations)
			{
				ShopAccordionView.instance.ShowProductCategory(cat, productsToShow, true);
				_view_mailcat.MoveTo("idle", true);
				AdjustUIForState(ViewingMode.ACCORDION, "started");
				yield return Timing.WaitForSeconds(1f);
				ShopController.instance.OnShopReady();
				yield break;
			}

			ShopView.instance.MoveDoor(true);
			yield return Timing.WaitForSeconds(0.75f);
			_view_mailcat.MoveTo("threshhold", false);

			// Polls every frame until the cat reaches the threshold before exit controls appear or
			// the door closes.
			while(_view_mailcat._model._isMoving)
			{
				yield return float.NegativeInfinity;
			}

			// During the shop tutorial the exit UI is left hidden here; the tutorial steps decide
			// what appears.
			if(!ShopModel.instance._inShopTutorial)
			{
				AdjustUIForState(ShopModel.instance._viewingMode, "canNowExit");
			}

			if(Random.value > 1)
			{
				_view_mailcat.MoveTo("standingAsideForDoor", false);

				while(_view_mailcat._model._isMoving)
				{
					yield return float.NegativeInfinity;
				}

				ShopView.instance.MoveDoor(false);

				yield return Timing.WaitForSeconds(1f);

				_view_mailcat.MoveTo("idle", false);

				while(_view_mailcat._model._isMoving)
				{
					yield return float.NegativeInfinity;
				}
			}
			else
			{
				// The cat steps to its talking spot, and the door closes one second later behind
				// it.
				_view_mailcat.MoveTo("talking", false);
				yield return Timing.WaitForSeconds(1f);
				ShopView.instance.MoveDoor(false);
				yield return Timing.WaitForSeconds(1f);
			}

			// Running the greeting under _greetingTag lets CancelGreeting cut it short, after
			// which entry continues with the product display.
			yield return Timing.WaitUntilDone(CatGreetingRoutine(), _greetingTag);

			ShopAccordionView.instance.ShowProductCategory(cat, productsToShow, false);

			_view_mailcat.Animate(MailcatAnim.showbag);

			yield return Timing.WaitForSeconds(1);

			_view_mailcat.Animate(MailcatAnim.closebag);

			// The controller is told the shop is ready only after the greeting and the bag
			// animation have played.
			ShopController.instance.OnShopReady();
		}

		public void CancelGreeting()
		{
			Routines.Kill(_greetingTag);
		}

		public IEnumerator<float> CatGreetingRoutine()
		{
			_view_mailcat.Speak(MailcatTopic.HELLO);

			// The goal is consumed only when it can be, after a two-second pause, and the routine
			// then waits for any achievement display before finishing.
			if(Goals.instance.CanConsume(DBKey.GOAL_ROOM_ENTER_SHOP))
			{
				yield return Timing.WaitForSeconds(2f);
				Goals.instance.Consume(DBKey.GOAL_ROOM_ENTER_SHOP, 1);
				
				yield return Timing.WaitUntilDone(ModuleController.instance.WaitForAchievement(), _greetingTag);
			}

			// Set only if the greeting runs to the end; if CancelGreeting kills it earlier,
			// ExitShopRoutine skips the goodbye.
			ShopModel.instance._mailCatSaidHello = true;
		}

		public void StopCat()
		{
			_view_mailcat.StopAll();
		}

		public IEnumerator<float> ExitShopRoutine(ExitShopReason r)
		{
			_view_accordion.HideCurrentCategory();

			// Boxes are destroyed from last to first; Destroy is deferred in Unity, so the array
			// still holds the references afterwards.
			for(int i = _gameBoxManagers.Length - 1; i >= 0; i--)
			{
				Destroy(_gameBoxManagers[i].gameObject);
			}

			// Fast path just closes the door and snaps the cat outside, with no goodbye or light
			// fade.
			if(ModuleModel.instance._fastAnimations)
			{
				ShopView.instance.MoveDoor(false);
				_view_mailcat.MoveTo("outside", true);
				yield break;
			}

			_view_mailcat.Stop();

			// The cat says goodbye only if it finished saying hello, and leaving waits until the
			// speech ends.
			if(ShopModel.instance._mailCatSaidHello)
			{
				_view_mailcat.Speak(MailcatTopic.BYE);

				while(_view_mailcat._model._isSpeaking)
				{
					yield return float.NegativeInfinity;
				}
			}

			SetLightIntensity(0);

			_view_mailcat.MoveTo("beforeExit", false);

			yield return Timing.WaitForSeconds(0.5f);

			// The door opens half a second into the cat's walk to the exit point, so the two
			// animations overlap.
			ShopView.instance.MoveDoor(true);

			while(_view_mailcat._model._isMoving)
			{
				yield return float.NegativeInfinity;
			}

			_view_mailcat.MoveTo("outside", false);

			while(_view_mailcat._model._isMoving)
			{
				yield return float.NegativeInfinity;
			}

			ShopView.instance.MoveDoor(false);

			// The final wait covers the 0.75-second door-close tween.
			yield return Timing.WaitForSeconds(1f);
		}

		public void MoveDoor(bool isOpen)
		{ 
			// The door is looked up by scene path on each call, and its Observable supplies the
			// hinge transform that is rotated.
			Observable doorObs = GameObject.Find("World/Room/living_room/hinge/door").GetComponent<Observable>();

			// Open rotates the hinge to -30 degrees on Y and closed to -180; the Back eases
			// overshoot on opening and pull back before closing.
			float newRotation = isOpen ? -30 : -180;

			Ease ea = isOpen ? Ease.OutBack : Ease.InBack;
			doorObs._doorHinge.DOLocalRotate(new Vector3(0, newRotation, 0), 0.75f).SetId(_doorTag).SetEase(ea);

			string clip = isOpen ? "DoorOpen" : "DoorClose";
			// Plays the open or close clip, with the first SoundParams value set to 1.1 for
			// opening or 1.3 for closing.
			SoundLibrary.instance.PlaySound(new SoundParams(isOpen ? 1.1f : 1.3f, 0.25f, clip, 1, false));
		}

		public float MoveCameraToTransform(string transformName, float speed = 1)
		{
			Transform dest = GameObject.Find(transformName).transform;

			// Rotation runs for 0.75/speed, and the move runs 0.5/speed after a 0.25/speed delay,
			// so both end together. With speed 2 both finish at 0.375 seconds, which is returned
			// so callers can wait for it.
			_mainCamera.transform.DORotate(dest.eulerAngles, 0.75f / speed).SetEase(Ease.InOutCubic).SetId(_cameraMoveTag);
			_mainCamera.transform.DOMove(dest.position, 0.5f / speed).SetEase(Ease.InOutCubic).SetDelay(0.25f / speed).SetId(_cameraMoveTag);

			return 0.75f / speed;
		}

		public void MoveNewCartridgeToShelf(GameCartridge cart)
		{
			float dur = 2;

			// Accordion rotation is stopped first so it does not fight the move tween for the
			// cartridge transform.
			_view_accordion.StopRotatingCart();

			cart.transform.DOMove(cart._shelf._latchPoint.position, dur).SetId(_tag).SetEase(Ease.InOutCubic);
			// Rotation to the shelf angle fills the second half of the two-second move: a
			// one-second tween after a one-second delay.
			cart.transform.DOLocalRotate(RoomStackVO.instance._cartShelfRotation, dur * 0.5f).SetId(_tag).SetEase(Ease.InOutCubic).SetDelay(dur * 0.5f);
		}

		public void MoveDummyFurnitureOffscreen(Transform dummyModel)
		{
			float dur = 1;
			dummyModel.DOMove(new Vector3(-0.28f, 0.09f, 1.13f), dur).SetId(_tag).SetEase(Ease.InOutCubic);
			// The model shrinks to zero during the second half of the move toward a fixed world
			// point and is destroyed when the scale tween completes.
			dummyModel.DOScale(Vector3.zero, dur * 0.5f).SetId(_tag).SetEase(Ease.InCubic).SetDelay(dur * 0.5f).OnComplete(()=>{ Destroy(dummyModel.gameObject); });
		}

		public void OnEveryFrame(ViewingMode m)
		{
			switch(m)
			{
			// Only the active mode's view gets a per-frame update; other modes update just the
			// cat.
			case ViewingMode.ACCORDION: _view_accordion.OnEveryFrame(); break;
			case ViewingMode.CLOSER_LOOK: _view_closerLook.OnEveryFrame(); break;
			}

			_view_mailcat.OnEveryFrame();
		}

		public IEnumerator<float> BuyProductRoutine(GameBoxManager gbm, OwnedCartridge newlyOwned)
		{
			yield return Timing.WaitUntilDone(_view_accordion.BuyProductRoutine(gbm, newlyOwned), _tag);

			// About a quarter of purchases play the cat's love animation once the accordion's buy
			// sequence has finished.
			if(Random.value > 0.75f)
			{
				_view_mailcat.Animate(MailcatAnim.love);
			}
		}

		public void OnFocusedOnItem(Accordion3DObject gbm)
		{
			// The cast throws InvalidCastException if the item is not a GameBoxManager.
			GameBoxManager gbmTarget = (GameBoxManager)gbm;

			foreach(GameBoxManager man in _gameBoxManagers)
			{
				// Boxes that carry a FurnitureBoxManager get the focus call through it instead;
				// the target is matched by reference, so exactly the focused box gets true.
				FurnitureBoxManager otherMan = man.transform.GetComponent<FurnitureBoxManager>();
				bool isFocused = gbmTarget == man;

				if(otherMan != null)
				{
					otherMan.OnFocused(isFocused);
				}
				else
				{
					man.OnFocused(isFocused);
				}
			}
		}

		public void CloserLookButtonHit(string name)
		{
			_view_closerLook.CloserLookButtonHit(name);
		}

		public void AdjustUIForState(ViewingMode newMode, string state)
		{
			print("ADJUSTING SHOP UI: " + newMode.ToString() + " -- " + state);

			// Every button except the coin counter is hidden first, so each state only needs to
			// show what it uses.
			_hider_exitShopButton.Show(false);
			_hider_guidedTourMap.Show(false);
			_hider_backButtonCloserLook.Show(false);
			_hider_coinShopButton.Show(false);
			_hider_categoryButtons.Show(false);
			_hider_lookButtonAccordion.Show(false);
			_hider_buyButton.Show(false);
			_hider_lookZoom.Show(false);
			_hider_lookRotate.Show(false);

			// Outside the tutorial everything is adjusted; inside it only the element for the
			// current step is shown, checked in this order.
			bool adjustAll = !ShopModel.instance._inShopTutorial;
			
			if(!adjustAll)
			{
				if(state == AppTutorialStep.CHANGE_CATEGORY.ToString())
				{
					_hider_categoryButtons.Show(true);
				}
				else if(state == AppTutorialStep.CLOSER_LOOK.ToString())
				{
					_hider_lookButtonAccordion.Show(true);
				}
				else if(state == AppTutorialStep.BUY_GAME.ToString() || state == "hitBack")
				{
					_view_accordion.AdjustUIForState(newMode, state);
				}
				else if(newMode == ViewingMode.CLOSER_LOOK && TutorialTracker.instance.CanConsume(AppTutorialStep.GO_SHOP))
				{
					_view_closerLook.AdjustUIForState(newMode, state);
				}
				else if(newMode == ViewingMode.CLOSER_LOOK && state == "hitButton")
				{
					// Tapping a button in closer look during the tutorial falls through to the
					// full adjustment below.
					adjustAll = true;
				}
			}

			if(adjustAll)
			{
				// Coins show only in accordion mode, and are hidden even there while exiting or
				// while a modal is open.
				bool coinsVisible = newMode == ViewingMode.ACCORDION;

				if(state == "exiting" || state == "modal")
				{
					coinsVisible = false;
				}

				_hider_yourCoinCounter.Show(coinsVisible);

				_view_mailcat.AdjustUIForState(newMode, state);
				_view_accordion.AdjustUIForState(newMode, state);
				_view_closerLook.AdjustUIForState(newMode, state);
			}
		}
	}
}
