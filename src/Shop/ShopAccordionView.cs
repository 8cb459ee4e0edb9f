using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using LivingRoom;
using MEC;
using Shop;
using TMPro;
using UnityEngine;

/// <summary>
/// The shop's row of product boxes, on the shop object beside ShopView: it builds a category's
/// boxes into ShopView._gameBoxManagers and the "Accordion" child, turns drags into accordion
/// moves, reports focus to ShopController.OnFocusedOnAccordionItem, shows the buy UI for the
/// focused box, and plays the purchase.
/// </summary>
public class ShopAccordionView : SingletonKTBehavior<ShopAccordionView>
{
	public float _tweenInTime = 0.75f;
	/// <summary>
	/// Drag distance, in pixels at 132 dpi, that moves the accordion by one box.
	/// </summary>
	public float _pixelsPerBox = 200f;

	Accordion3D _accordion;
	AccordionCallback _onFocusedCallback;
	TextMeshProUGUI _emptyMessage;
	TextMeshProUGUI _buyButtonText;
	Vector3 _prevMouse;
	bool _dragging;
	bool _buying;

	string _tag;
	string _boxTag;
	string _cartTag;

	public void Init()
	{
		_tag = Routines.GetTag(this, "sacc");
		_boxTag = Routines.GetTag(this, "saccbx");
		_cartTag = Routines.GetTag(this, "sacccr");

		_accordion = transform.Find("Accordion").GetComponent<Accordion3D>();
		_onFocusedCallback = new AccordionCallback();
		_onFocusedCallback.AddListener(ShopController.instance.OnFocusedOnAccordionItem);

		_emptyMessage = transform.Find("ShopCanvas/EmptyMessage").GetComponent<TextMeshProUGUI>();
		_emptyMessage.color = new Color(1f, 1f, 1f, 0f);
		_buyButtonText = ShopView.instance._hider_buyButton._buttonRT.GetComponentInChildren<TextMeshProUGUI>();
	}

	public void ChangeCategoryButtonsTo(ProductCategory cat)
	{
		CategoryButtonAnimator.instance.AnimateTo(cat);
	}

	public void ShowEmptyMessage()
	{
		_emptyMessage.DOFade(1f, 0.5f).SetId(_tag);
	}

	/// <summary>
	/// The boxes shrink away and are destroyed once gone; nothing is focused until the next
	/// category is shown.
	/// </summary>
	public void HideCurrentCategory()
	{
		HideGameBoxUI();
		_accordion.AllowUpdates(false);
		_emptyMessage.DOFade(0f, 0.25f).SetId(_tag);
		ShopModel.instance._focusedProduct = null;

		foreach (Accordion3DObject box in ShopView.instance._gameBoxManagers)
		{
			box.transform.DOScale(Vector3.zero, 0.25f).SetEase(Ease.InBack).SetId(_boxTag).OnComplete(() => {
				if (box != null)
				{
					Destroy(box.gameObject);
				}
			});
		}
	}

	/// <summary>
	/// Replaces the boxes on show with one per product, all starting in the accordion's middle,
	/// or shows the empty message when there are none. Unless immediately, the boxes also grow
	/// from nothing, and the buy UI and dragging wait (ShopModel._tweeningAccordion) until they
	/// are in place. The first accordion update focuses the first box.
	/// </summary>
	public void ShowProductCategory(ProductCategory cat, IAPProduct[] productsToShow, bool immediately)
	{
		Routines.Kill(_boxTag);
		foreach (Accordion3DObject old in ShopView.instance._gameBoxManagers)
		{
			if (old != null)
			{
				Destroy(old.gameObject);
			}
		}

		ShopModel.instance._focusedProduct = null;

		// FindCoinIAPProduct leaves a null in today's furniture for an id it doesn't know.
		GameBoxManager[] boxes = productsToShow.Where(p => p != null).Select(p => MakeBox(cat, p)).ToArray();
		ShopView.instance._gameBoxManagers = boxes;
		_accordion.Init(boxes, _onFocusedCallback);

		foreach (GameBoxManager box in boxes)
		{
			box.transform.position = _accordion.transform.position;
			if (!immediately)
			{
				box.transform.localScale = Vector3.zero;
			}
		}

		Routines.Kill(_tag);
		_emptyMessage.DOFade(boxes.Length == 0 ? 1f : 0f, 0.25f).SetId(_tag);
		Timing.RunCoroutine(TweenInRoutine(immediately ? 0f : _tweenInTime), _tag);
	}

	GameBoxManager MakeBox(ProductCategory cat, IAPProduct product)
	{
		GameBoxManager box;
		if (cat == ProductCategory.FURNITURE)
		{
			box = FurnitureBoxFactory.instance.Make(product._id);
		}
		else
		{
			box = GameBoxFactory.instance.MakeGameBox(LivingRoomUtils.GetLivingRoomGameFromID(product._id)).GetComponent<GameBoxManager>();
		}
		box.Init(product);
		return box;
	}

	IEnumerator<float> TweenInRoutine(float time)
	{
		ShopModel.instance._tweeningAccordion = true;
		yield return Timing.WaitForSeconds(time);
		ShopModel.instance._tweeningAccordion = false;

		if (ShopModel.instance._focusedProduct != null)
		{
			ShowGameBoxUI(ShopModel.instance._focusedProduct);
		}
	}

	/// <summary>
	/// Left as it is while the buy UI may not show (see ShopModel.CanShowBuyUI) or a purchase is
	/// under way, so the shop tutorial keeps the buttons it has put up. The look button is only
	/// for the accordion.
	/// </summary>
	public void ShowGameBoxUI(GameBoxManager man)
	{
		if (_buying || !ShopModel.instance.CanShowBuyUI())
		{
			return;
		}

		_buyButtonText.text = ShopModel.instance.GetBuyButtonText(man._product);
		ShopView.instance._hider_buyButton.Show(true);
		if (ShopModel.instance._viewingMode == ViewingMode.ACCORDION)
		{
			ShopView.instance._hider_lookButtonAccordion.Show(true);
		}
	}

	public void HideGameBoxUI()
	{
		ShopView.instance._hider_buyButton.Show(false);
		ShopView.instance._hider_lookButtonAccordion.Show(false);
	}

	/// <summary>
	/// Runs after ShopView has hidden every button. In the accordion the exit button shows, and
	/// the category and coin shop buttons once the shop is ready; during the shop tutorial only
	/// the buy UI may show. Nothing shows on the way out or behind a modal, and any other state
	/// ends a purchase.
	/// </summary>
	public void AdjustUIForState(ViewingMode newMode, string state)
	{
		if (state == "exiting" || state == "modal")
		{
			return;
		}
		_buying = false;

		if (newMode == ViewingMode.ACCORDION && !ShopModel.instance._inShopTutorial)
		{
			ShopView.instance._hider_exitShopButton.Show(true);
			if (ShopModel.instance._isShopReady)
			{
				ShopView.instance._hider_categoryButtons.Show(true);
				ShopView.instance._hider_coinShopButton.Show(true);
			}
		}

		if (ShopModel.instance._focusedProduct != null)
		{
			ShowGameBoxUI(ShopModel.instance._focusedProduct);
		}
	}

	public void StopRotatingCart()
	{
		Routines.Kill(_cartTag);
	}

	/// <summary>
	/// Drags that start over the UI don't move the boxes, and none are read while they come in
	/// or behind the shop's modals.
	/// </summary>
	public void OnEveryFrame()
	{
		if (ShopModel.instance._isInShopModal)
		{
			return;
		}

		_accordion.UpdateAccordionPositions();
		_accordion.UpdateObjectPositions();

		if (ShopModel.instance._tweeningAccordion)
		{
			return;
		}

		if (Input.GetMouseButtonDown(0))
		{
			_dragging = !UIUtils.IsPointerOverGameObject(ShopModel.instance._eventSystem);
			_prevMouse = Input.mousePosition;
		}
		else if (Input.GetMouseButton(0) && _dragging)
		{
			float dpiRatio = Screen.dpi == 0 ? 1f : 132f / Screen.dpi;
			float moved = (Input.mousePosition.x - _prevMouse.x) * dpiRatio / _pixelsPerBox;
			_accordion.SetPosition(_accordion.GetPosition() + moved);
			_prevMouse = Input.mousePosition;
		}
		else
		{
			_dragging = false;
			_accordion.SmoothOutPosition();
		}
	}

	/// <summary>
	/// Runs once the coins are spent. A bought game's cartridge is put in the room
	/// (ModuleController.AddGameCartridge), saved, and spins where its box was until StopRotatingCart;
	/// bought furniture leaves its box and is noted in ShopModel for ShopController to place or
	/// pack away. The box jumps and shrinks, then the category is shown again from what is left,
	/// at the same place.
	/// </summary>
	public IEnumerator<float> BuyProductRoutine(GameBoxManager gbm, OwnedCartridge newlyOwned)
	{
		_buying = true;
		HideGameBoxUI();
		ShopModel.instance._tweeningAccordion = true;
		_accordion.AllowUpdates(false);
		Vector3 boxPosition = gbm.transform.position;

		if (newlyOwned != null)
		{
			Transform cart = ModuleController.instance.AddGameCartridge(newlyOwned).transform;
			RoomStackVO.instance.SaveStack(DBKey.ROOM_STACK);
			cart.position = boxPosition;
			Timing.RunCoroutine(SpinCartRoutine(cart), _cartTag);
		}
		else
		{
			Transform furniture = ((FurnitureBoxManager)gbm)._roomItem._transform;
			furniture.SetParent(null);
			ShopModel.instance._mostRecentlyBoughtOwnedItem = new OwnedItem(gbm._product._id);
			ShopModel.instance._mostRecentlyBoughtFurnitureTransform = furniture;
		}

		gbm.transform.DOJump(boxPosition, 0.1f, 1, 0.5f).SetId(_boxTag);
		gbm.transform.DOScale(Vector3.zero, 0.5f).SetEase(Ease.InBack).SetId(_boxTag);
		yield return Timing.WaitForSeconds(0.5f);

		float position = _accordion.GetPosition();
		ProductCategory cat = ShopModel.instance._currentCategory;
		ShowProductCategory(cat, ShopModel.instance.GetProductsForCategory(cat), true);
		_accordion.SetPosition(position);
	}

	IEnumerator<float> SpinCartRoutine(Transform cart)
	{
		while (true)
		{
			cart.localEulerAngles += new Vector3(0, Time.deltaTime * 90f, 0);
			yield return float.NegativeInfinity;
		}
	}
}
