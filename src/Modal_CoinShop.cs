using UnityEngine;
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.Purchasing;
using TMPro;
using UnityEngine.UI;
using MEC;
using DG.Tweening;

public class Modal_CoinShop : AppModal {

  public enum ShowReason {
    SHOP_BUTT = 0,
    SHOP_OOC  = 1,
    TREASURE_BUTT = 2
  }
  
  private ShowReason _reason;

  public Sprite _largeWideSprite;
  
  private AppModal _twirlerModal;

  private string _smallID;
  private string _mediumID;
  private string _largeID;
  
  // ---------------------------------------------
  // Can be shared
  // ---------------------------------------------

	public Modal_CoinShop() : base() { }

  private void OnPurchaseCallback(bool success, Product product, PurchaseFailureReason reason) {
  
    // With _fakePurchasesDelay the result is held for 3 s before the twirler closes and the coins
    // land. Otherwise it runs on the next call.
    float delay = SingletonMonoBehavior<App>.instance._fakePurchasesDelay ? 3 : 0;
    Shop.IAPProduct p = null;
    // Purhcase fails could get you a null product (event though success = false)
    if (product == null) {
      // p is only read in the success branch. A null product on failure is therefore never
      // dereferenced.
      p = SingletonMonoBehavior<Shop.Purchases>.instance._fakePurchasedProduct;
    } else {
      p = SingletonMonoBehavior<Shop.Purchases>.instance.FindIAPProduct(product.definition.id);
    }

    // The closure captures success and p. _twirlerModal is whatever the most recent buy click
    // opened.
    Timing.CallDelayed( delay, ()=> {
      // No matter what happens, we're closing up shope... 

      _twirlerModal.Exit();
        
      if (success) {
        // iOS review wants us to treat Consumable purchases as immediate receipt of purhcase
        // "We recommend treating consumable purchases as the final say in the transaction, and never revoking the transaction status afterwards"
        SingletonKTBehavior<Wallet>.instance.AddCoins(p._coinValue);
        SingletonMonoBehavior<KTAnalytics>.instance.OnBoughtCoins(p._id);
        // The label reads like "SHOP_OOC:60", with the coin count also sent as the value.
        SingletonMonoBehavior<KTAnalytics>.instance.Event("shop", "purchased", _reason.ToString() + ":" + p._coinValue.ToString(), p._coinValue);
        SingletonMonoBehavior<TreasureBox>.instance.OnBoughtCoins(p._coinValue); // wraps the coins up and send them home
      } else {
        // Purchase canceld or failed...
      }
      Exit();
    });
  }


  public override void Init(ModalType type, ModalCallback baseCB, Dictionary<string, object> parms, AppOverlay overlay) {

    // There's this hack thing of if( modalCoinShop == null ), so I have to do this here.
    _isMute = true;

    // Hack to adus the aspect ratio of the box containers to match the aspect ratio of the image
    // ...before the media query styles the orientation change
    // - https://forum.unity.com/threads/aspect-ratio-fitter-not-keeping-aspect-ratio.692444/
    Canvas.ForceUpdateCanvases();
    
    // Cleared while the shop is open. Only OnHitExitButton sets it back to true; the Exit after a
    // purchase leaves it false.
    SingletonMonoBehavior<Shop.Purchases>.instance._awardCoinsQuietly = false;    
    // Must stay paired with the RemoveListener in OnDestroy, or purchase results would reach a
    // destroyed modal.
    SingletonMonoBehavior<Shop.Purchases>.instance.onPurchase.AddListener(OnPurchaseCallback);

    _reason = ShowReason.SHOP_BUTT;
    // A missing reason falls back to SHOP_BUTT and still gets logged as "visited".
    if (parms.ContainsKey("showReason")) {
      _reason = (ShowReason)parms["showReason"];
    } else {
      Debug.LogWarning("No showreason.");
    }
    SingletonMonoBehavior<KTAnalytics>.instance.Event("shop", "visited", _reason.ToString() );

		base.Init(type, baseCB, parms, overlay);

    // The suffix completes the product ID (prefix + "25"). The index only sets the buy button's
    // pulse delay in seconds.
    SetUpProductInShop("Small", "25", 0);
    SetUpProductInShop("Medium", "60", 1);
    SetUpProductInShop("Large", "125", 2);

    if (SingletonMonoBehavior<App>.instance._device.ThinnerThan(DeviceType.APPLE_IPAD_LANDSCAPE)) {
      RectTransform largeIconRT = GetProductRT("Large").Find("Contents").Find("Icon").Find("Sprite").GetComponent<RectTransform>();
      AspectRatioFitter arf = largeIconRT.GetComponent<AspectRatioFitter>();
      Image image = largeIconRT.GetComponent<Image>();

      // The fitter is turned off while the sprite is swapped and natively sized. It is then turned
      // back on with the new sprite's ratio, e.g. a 400x200 rect gives 2.0.
      arf.aspectMode = AspectRatioFitter.AspectMode.None;
      image.sprite = _largeWideSprite;
      image.SetNativeSize();
      arf.aspectRatio = _largeWideSprite.rect.width / _largeWideSprite.rect.height;
      arf.aspectMode = AspectRatioFitter.AspectMode.FitInParent;
    }
    

    transform.Find("Frame").Find("Title").Find("Text").GetComponent<KTLocalize>().ChangeKeyAndUpdate("IAP_SHOP_TITLE");

    Hide();
    Enter(false); 
    SingletonKTBehavior<SoundLibrary>.instance.PlaySound("ModalDown", 0.1f );

	}

  private void SetUpProductInShop( string areaName,  string coinIDSuffix, int ndx) {

    // This gets the pricing and coin value of the coin pack
    string idToBuy = Shop.IAPProducts._coinIDPrefix + coinIDSuffix;
    Shop.IAPProduct p = SingletonMonoBehavior<Shop.Purchases>.instance.FindIAPProduct( idToBuy );

    RectTransform selectedProductRT = GetProductRT(areaName);

    ChangePrice(p, selectedProductRT, ndx);
    ChangeDescription(p, selectedProductRT);
    ChangeBuyButtonAction(idToBuy, selectedProductRT);
  }

  private RectTransform GetProductRT( string name ) {    
    return transform.Find("Frame").Find("ProductArea").Find( name ).GetComponent<RectTransform>();
  }
  

  private void ChangePrice(Shop.IAPProduct p, RectTransform rt, int ndx) {

    TextMeshProUGUI buyPriceText = rt.Find("Contents").Find("BuyButton").Find("Button").Find("Text").GetComponent<TextMeshProUGUI>();
    var bb = rt.Find("Contents").Find("BuyButton").GetComponent<BuyButtonAnimator>();
    if (bb != null) {
      bb.Init(ndx);
    }

    // Unity gives us a price that includes .00 on the iOS side (but not the android side?) Since all our prices end with .99,
    // the USDresult looks like: USD $ 199.00. I think this looks weird. (It's hard to see why this kind of thing matters)
    // Just strip the trailing ".00"
    // We need to do this in the modal, because the GameManager is persistent
    string price = p._meta_localizedPriceString;
    // ".00" is tried before ".0". "199.00" becomes "199", and "1.0" becomes "1".
    string[] stripOffOnEnd = new string[2] { ".00",".0" };
    for (int i = 0; i < stripOffOnEnd.Length; i++) {
      if (price.EndsWith(stripOffOnEnd[i])) {
        price = price.Substring(0, price.Length - stripOffOnEnd[i].Length);
      }
    }

    // Checked after stripping, so a price that becomes empty here also falls back.
    if (string.IsNullOrEmpty(price)) {
      // This happens in the Editor
      price = "Price";
    }
    // The ISO code is appended, giving text like "1.99 USD".
    buyPriceText.GetComponent<KTLocalize>().UpdateText(price + " " + p._meta_iso_currencyCode, false);

  }

  private void ChangeDescription( Shop.IAPProduct p, RectTransform rt) {
  }

  private void ChangeBuyButtonAction( string idToBuy, RectTransform rt ) {

    Button btn = rt.Find("Contents").Find("BuyButton").Find("Button").GetComponent<Button>();
    // Each Init adds one more listener to this button. The result comes back through
    // OnPurchaseCallback, which closes the twirler opened here.
    btn.onClick.AddListener(()=> {

      _twirlerModal = SingletonMonoBehavior<ModalManager>.instance.ShowModal(ModalType.TWIRLER, new ModalCallback(), null);
    
      SingletonMonoBehavior<Shop.Purchases>.instance.Purchase( idToBuy );
      
    });
  }


  public void OnHitExitButton() {

    // Undoes the false that Init set.
    SingletonMonoBehavior<Shop.Purchases>.instance._awardCoinsQuietly = true;  
    SingletonKTBehavior<SoundLibrary>.instance.PlaySound("ModalUp", 0.1f );
    Exit();
  }
  
  public override void OnDestroy() {
    SingletonMonoBehavior<Shop.Purchases>.instance.onPurchase.RemoveListener(OnPurchaseCallback);
    base.OnDestroy();
  }
  
}
