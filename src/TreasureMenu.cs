/*
 * Runs the treasure-box menu, where the player picks an unplaced room item. Init must run first:
 * it caches the canvas parts, records each part's shown position, derives a hidden one and parks
 * everything hidden. Show(true) animates the panel in and builds one accordion entry per category
 * of unplaced items. It also starts a per-frame loop that drags the accordion and turns quick taps
 * in the middle of the screen into a selection sent to FurnitureController. Show(false) and the
 * cancel button animate the panel out, stop the loop and destroy the entries.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using MEC;
using TMPro;
using LivingRoom;
using DG.Tweening;

public class TreasureMenu : SingletonKTBehavior<TreasureMenu>
{
   public GameObject _treasureBoxItemPrefab;

   RectTransform _background;
   RectTransform _titleRT;
   CanvasGroup _canvasGroup;
   RectTransform _searchBack;

   Shop.Accordion3D _accordion;
   Shop.AccordionCallback _onFocusedCallback;
   TreasureBoxItem[] _accordionItems;
   private Vector3 _prevMouse;
   private Vector3 _startMouse;
   private float _startClickTime;

   /// <summary>
   /// The tags group coroutines and tweens so they can be stopped together. _animationTag covers
   /// show/hide tweens and the title wiggle, _updateTag the per-frame loop, and _tag the cancel
   /// routine.
   /// </summary>
   string _accordionUpdateTag;
   string _animationTag;
   string _tag;
   string _updateTag;
   bool _showing = false;

   Vector2 _heightRange;
   AppOverlay _overlay;


   RectTransform _cancelButton;
   Vector2 _hideCancelButton;
   Vector2 _showCancelButton;

   Vector2 _showPickOne;
   Vector2 _hidePickOne;

   Vector2 _showCoinCounter;
   Vector2 _hideCoinCounter;
   TextMeshProUGUI _coinCounter;
   RectTransform _coinCounterBox;

   Vector2 _showFurnitureCounter;
   Vector2 _hideFurnitureCounter;
   TextMeshProUGUI _furnitureCounter;
   RectTransform _furnitureCounterBox;

   Vector2 _showSizeDelta;
   Vector2 _hideSizeDelta;

   TreasureBoxItem _currentFocusedItem;
   private TextMeshProUGUI _emptyMessage;
   KTLocalize _emptyMessageLocalizer;

   /// <summary>
   /// Drag multiplier set when entries are built: 15 with fewer than 10 categories, 1 otherwise, so
   /// short lists scroll further per pixel.
   /// </summary>
   private float _itemCountPower;

   public void Init()
   {
      _accordionUpdateTag = Routines.GetTag(this, "tbuim");
      _animationTag = Routines.GetTag(this, "tbuan");
      _tag = Routines.GetTag(this, "tmtag");
      _updateTag = Routines.GetTag(this, "tmup");

      Transform TreasureBoxCanvas = transform.Find("TreasureBoxCanvas");
      _canvasGroup = TreasureBoxCanvas.GetComponent<CanvasGroup>();
      _canvasGroup.alpha = 1f;
      _canvasGroup.blocksRaycasts = false;

      _tapHand = TreasureBoxCanvas.Find("TapHand").GetComponent<CanvasImageAnimation>();
      _tapHand.Init("treaha");
      _tapHand.Play();
      _tapHand.gameObject.SetActive(false);

      _overlay = TreasureBoxCanvas.Find("Blocker").GetComponent<AppOverlay>();
      _overlay.Init(new Color(0f, 0f, 0f, 0.5f), true);
      _overlay.FadeOut(0f);

      _background = TreasureBoxCanvas.Find("Backdrop").GetComponent<RectTransform>();
      _showSizeDelta = _background.sizeDelta;
      Vector2 hideSizeDelta = TransformUtils.GetSizeDelta(Vector2.zero, _background);
      // The collapsed backdrop keeps its shown width and takes only its height from
      // TransformUtils.GetSizeDelta, so it opens vertically.
      _hideSizeDelta = new Vector2(_showSizeDelta.x, hideSizeDelta.y);
      _background.sizeDelta = _hideSizeDelta;

      _titleRT = _background.Find("Title").GetComponent<RectTransform>();
      _showPickOne = _titleRT.anchoredPosition;
      // Hidden spots are offset from the shown anchored positions: the title sits 100 units up,
      // the cancel button 30 up and both counter bubbles 50 down.
      _hidePickOne = _showPickOne + new Vector2(0f, 100f);
      _titleRT.anchoredPosition = _hidePickOne;


      _accordion = transform.Find("Accordion").GetComponent<Shop.Accordion3D>();
      _onFocusedCallback = new Shop.AccordionCallback();
      _onFocusedCallback.AddListener(OnFocusedOnOwnedItem);

      _cancelButton = TreasureBoxCanvas.Find("CancelButton").GetComponent<RectTransform>();
      _showCancelButton = _cancelButton.anchoredPosition;
      _hideCancelButton = _showCancelButton + new Vector2(0f, 30f);
      _cancelButton.anchoredPosition = _hideCancelButton;

      // Set 2 seconds in the past so no release can pass the quick-tap check before a press has
      // stored a time.
      _startClickTime = Time.realtimeSinceStartup - 2f;

      Vector2 showOffset = new Vector2(0f, -50f);
      _furnitureCounterBox = TreasureBoxCanvas.Find("FurnitureCountBubble").GetComponent<RectTransform>();
      _furnitureCounter = _furnitureCounterBox.Find("BubbleSprite").Find("Text").GetComponent<TextMeshProUGUI>();
      _showFurnitureCounter = _furnitureCounterBox.anchoredPosition;
      _hideFurnitureCounter = _showFurnitureCounter + showOffset;
      _furnitureCounterBox.anchoredPosition = _hideFurnitureCounter;

      _coinCounterBox = TreasureBoxCanvas.Find("CoinCountBubble").GetComponent<RectTransform>();
      _coinCounter = _coinCounterBox.Find("BubbleSprite").Find("Text").GetComponent<TextMeshProUGUI>();
      _showCoinCounter = _coinCounterBox.anchoredPosition;
      _hideCoinCounter = _showCoinCounter + showOffset;
      _coinCounterBox.anchoredPosition = _hideCoinCounter;

      _emptyMessage = TreasureBoxCanvas.Find("EmptyMessage").GetComponent<TextMeshProUGUI>();
      _emptyMessageLocalizer = _emptyMessage.GetComponent<KTLocalize>();
      // Starts fully transparent; it is only faded in when there is nothing to pick.
      _emptyMessage.color = new Color(1f, 1f, 1f, 0f);
   }

   public void OnFocusedOnOwnedItem(Shop.Accordion3DObject obj)
   {
      // Every entry learns whether it is now the focused one. The focused entry is kept for tap
      // selection.
      foreach (TreasureBoxItem child in _accordionItems)
         child.OnFocused(child == obj);

      _currentFocusedItem = (TreasureBoxItem)obj;
   }

   public void OnHitCancelButton()
   {
      // Stops running animations and any earlier cancel routine first, so a second press restarts
      // the routine instead of running it twice.
      Routines.Kill(_animationTag);
      Routines.Kill(_accordionUpdateTag);
      Routines.Kill(_tag);
      Timing.RunCoroutine(OnHitCancelButtonRoutine(), _tag);
   }

   public IEnumerator<float> OnHitCancelButtonRoutine()
   {



      Show(false);
      // The one-second wait outlasts the hide tweens (0.5 s at most) before FurnitureController is
      // told.
      yield return Timing.WaitForSeconds(1f);

      LivingRoom.FurnitureController.instance.HitTresureMenuCancelButton();
   }

   public void OnEveryFrame()
   {
      //if our update is supposed to be shut off don't do anything
      if (ModalManager.instance.HasActiveModal())
      {
         return;
      }

      _accordion.UpdateAccordionPositions();
      _accordion.UpdateObjectPositions();

      if (Input.GetMouseButtonDown(0))
      {
         _startClickTime = Time.realtimeSinceStartup;
         _prevMouse = Input.mousePosition;
         _startMouse = Input.mousePosition;
      }
      else if (Input.GetMouseButton(0))
      {
         // Scales drag by 20 / dpi, so the same finger movement scrolls alike on denser screens.
         // When dpi is reported as 0, the factor is 1.
         float dpiRemapComponent = Screen.dpi == 0 ? 1f : 20f / Screen.dpi;

         // Only the x part moves the accordion. Example: dpi 400 gives 0.05. A 100-pixel drag in a
         // 0.016 s frame with power 15 gives 100 × 0.016 × 0.05 × 0.05 × 15 = 0.06.
         Vector3 movePos = (Input.mousePosition - _prevMouse) * Time.deltaTime * 0.05f * dpiRemapComponent * _itemCountPower;

         _accordion.SetPosition(_accordion.GetPosition() + movePos.x);
         _prevMouse = Input.mousePosition;
      }
      else if (Input.GetMouseButtonUp(0))
      {
         // A tap counts only if three things hold: the pointer moved under 10 pixels (squared
         // distance under 100), it was released within 0.25 s of the press, and an entry is
         // focused.
         float sqrMagnitude = Mathf.Abs(Vector3.SqrMagnitude(Input.mousePosition - _startMouse));
         bool startClickFast = Time.realtimeSinceStartup - _startClickTime < 0.25f;

         if (sqrMagnitude < 100 && _currentFocusedItem != null && startClickFast)
         {
            float whereOnScreen = Input.mousePosition.x / Screen.width;
            // The middle 30% of the screen width. On a 1080-pixel-wide screen that is x between
            // 378 and 702.
            bool clickedOnCenter = whereOnScreen > 0.35f && whereOnScreen < 0.65f;

            if (clickedOnCenter)
            {
               LivingRoom.FurnitureController.instance.OnSelectedItemFromBox(_currentFocusedItem._ownedItem);
            }
            else
            {
               //Tapping off-center always plays a sound; on the second such tap the hand animation is shown.
               SingletonKTBehavior<SoundLibrary>.instance.PlaySound("CannotPlace", 0.05f);
               // Show resets this count, so the hand appears on the second off-center tap of one
               // showing and stays on after later taps.
               _erroneousTaps++;

               if (_erroneousTaps == 2)
               {
                  _tapHand.gameObject.SetActive(true);
               }
            }

         }
      }
      else
      {
         // With no button held, the accordion settles through SmoothOutPosition.
         _accordion.SmoothOutPosition();
      }
   }

   public void ContinueSelectingFromTreasureMenu(LivingRoom.OwnedItem justAttempted)
   {
      print("Continuing to select!");
   }

   void KillAllAccordionItems()
   {
      if (_accordionItems == null || _accordionItems.Length == 0)
      {
         return;
      }

      // Destroys every entry, leaves an empty array so a later call returns early, and turns
      // accordion updates off.
      for (int i = _accordionItems.Length - 1; i >= 0; i--)
      {
         Destroy(_accordionItems[i].gameObject);
      }

      _accordionItems = new TreasureBoxItem[0];
      _accordion.AllowUpdates(false);
   }

   IEnumerator<float> PickOneMovementRoutine()
   {
      // Wiggle cycle after a 2 s delay. Each 8-second loop punches the rotation for 2 s, scales to
      // 1.1 and back over the next 4 s, then idles 2 s. It repeats until _animationTag is killed.
      yield return Timing.WaitForSeconds(2f);

      while (true)
      {
         _titleRT.DOPunchRotation(Vector3.forward * 5f, 2f, 4).SetEase(Ease.InOutCubic).SetId(_animationTag);
         yield return Timing.WaitForSeconds(2f);

         _titleRT.DOScale(Vector3.one * 1.1f, 2f).SetEase(Ease.InOutCubic).SetId(_animationTag);
         _titleRT.DOScale(Vector3.one, 2f).SetEase(Ease.InOutCubic).SetId(_animationTag).SetDelay(2f);
         yield return Timing.WaitForSeconds(6f);
      }
   }

   IEnumerator<float> ShowRoutine(bool state)
   {
      // Stops any earlier per-frame loop. When showing, a new one starts 0.25 s later, so hiding
      // leaves none running.
      Routines.Kill(_updateTag);

      if (state)
      {
         yield return Timing.WaitForSeconds(0.25f);
         Timing.RunCoroutine(TimeUtils.DoUpdate(OnEveryFrame, this), _updateTag);
      }

      _canvasGroup.blocksRaycasts = state;

      List<OwnedItem> ownedItems = RoomStackVO.instance.GetUnplacedRoomItems();
      // When hiding this is false whatever the list holds, so the title always heads to its hidden
      // spot.
      bool hasFurnitureToPick = state && ownedItems.Count > 0;

      if (state)
      {
         _coinCounter.text = LivingRoomUtils.GetCoinCounterSpriteText();
         _furnitureCounter.text = LivingRoomUtils.GetFurnitureCounterSpriteText();
      }
      else
      {
         _emptyMessage.DOFade(0f, 0.25f).SetId(_animationTag);
      }

      // Showing waits 0.25 s and overshoots with OutBack; hiding starts at once with InBack.
      _coinCounterBox.DOAnchorPos(state ? _showCoinCounter : _hideCoinCounter, 0.5f).SetEase(state ? Ease.OutBack : Ease.InBack, 1f).SetId(_animationTag).SetDelay(state ? 0.25f : 0f);
      _furnitureCounterBox.DOAnchorPos(state ? _showFurnitureCounter : _hideFurnitureCounter, 0.5f).SetEase(state ? Ease.OutBack : Ease.InBack, 1f).SetId(_animationTag).SetDelay(state ? 0.25f : 0f);

      bool showingTitle = hasFurnitureToPick && state;

      _titleRT.DOAnchorPos(showingTitle ? _showPickOne : _hidePickOne, 0.25f).SetEase(state ? Ease.OutBack : Ease.InBack, 1f).SetId(_animationTag).SetDelay(state ? 0.25f : 0f).OnComplete(delegate ()
      {
         // Runs when the title tween ends. On show it starts the wiggle; on hide it resets any
         // rotation and scale the wiggle left.
         if (state)
         {
            Timing.RunCoroutine(PickOneMovementRoutine(), _animationTag);
         }
         else
         {
            _titleRT.DOLocalRotate(Vector3.zero, 0.5f).SetId(_animationTag);
            _titleRT.DOScale(Vector3.one, 0.5f).SetId(_animationTag);
         }
      });

      _background.DOSizeDelta(state ? _showSizeDelta : _hideSizeDelta, 0.25f).SetEase(state ? Ease.OutBack : Ease.InBack).SetDelay(state ? 0.25f : 0f).SetId(_animationTag);
      _cancelButton.DOAnchorPos(state ? _showCancelButton : _hideCancelButton, 0.5f).SetEase(state ? Ease.OutBack : Ease.InBack).SetId(_animationTag).SetDelay(state ? 0.5f : 0f);

      // Hiding ends here; the rest only runs when showing and builds the entries.
      if (!state)
      {
         KillAllAccordionItems();
         _overlay.FadeOut();
         yield break;
      }

      _overlay.Fade();
      // 0.25 s start delay plus this wait puts entry building at 0.75 s, when the backdrop's 0.25
      // s delay and 0.25 s tween have ended.
      yield return Timing.WaitForSeconds(0.5f);

      int treasureLayer = LayerMask.NameToLayer("Treasure_UI");

      if (!hasFurnitureToPick)
      {
         _emptyMessage.DOFade(1f, 1f).SetId(_animationTag);

         bool boughtFurniture = FurnitureModel.instance.HasEverBoughtFurniture();
         // The empty-message text depends on whether any furniture was ever bought.
         _emptyMessageLocalizer.ChangeKeyAndUpdate(boughtFurniture ? "ROOM_TREASURE_BOX_EMPTY" : "ROOM_TREASURE_BOX_NO_FURNITURE_BOUGHT");
      }

      List<List<OwnedItem>> itemCategories = LivingRoomUtils.SortOwnedItemsIntoCategories(ownedItems);

      _accordionItems = new TreasureBoxItem[itemCategories.Count];

      for (int i = 0; i < itemCategories.Count; i++)
      {
         GameObject go = Instantiate(_treasureBoxItemPrefab, transform);
         TreasureBoxItem tbi = go.GetComponent<TreasureBoxItem>();

         // Each entry gets its category's first item, its index, the number of categories and the
         // category's item count.
         tbi.Init(itemCategories[i][0], i, itemCategories.Count, itemCategories[i].Count);
         // SetLayerRecursively puts the entry on the "Treasure_UI" layer.
         tbi.transform.SetLayerRecursively(treasureLayer);

         _accordionItems[i] = tbi;
      }

      _accordion.Init(_accordionItems, _onFocusedCallback);

      _itemCountPower = itemCategories.Count < 10 ? 15 : 1;

      // With _autoSelectFirstFurnitureInBox set, the first entry's item is selected at once
      // without a tap.
      if (ModuleModel.instance._autoSelectFirstFurnitureInBox && _accordionItems.Length > 0)
      {
         FurnitureController.instance.OnSelectedItemFromBox(_accordionItems[0]._ownedItem);
      }
   }

   private int _erroneousTaps;
   private CanvasImageAnimation _tapHand;

   public void Show(bool state)
   {
      // A call with the current state does nothing, so running animations are not restarted.
      if (_showing == state)
         return;

      // Each show or hide resets the off-center tap count and hides the hand.
      _erroneousTaps = 0;
      _tapHand.gameObject.SetActive(false);

      Routines.Kill(_animationTag);
      Timing.RunCoroutine(ShowRoutine(state), _animationTag);

      // _showing changes at once, before the animations finish.
      _showing = state;
   }
}
