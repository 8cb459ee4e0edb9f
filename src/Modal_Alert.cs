/*
 * Shows an alert whose OK button, after five seconds, pulses between normal size and 1.1 scale
 * forever. While the alert lives, the Android back button calls Exit; OnDestroy releases it. A
 * "customMessage" entry in parms replaces the message text.
 */
using UnityEngine;
using UnityEngine.Events;
using DG.Tweening;
using System.Collections.Generic;

public class Modal_Alert : AppModal {

  public string _OKButtonName         = "OKButton";
  
	public Modal_Alert() : base() { }
  

  public override void Init(ModalType type, ModalCallback cb, Dictionary<string, object> parms, AppOverlay overlay) {

		base.Init(type, cb, parms, overlay);
		Hide();
    Enter(false);

    // Grow OK button
    RectTransform rt = transform.Find(_OKButtonName).GetComponent<RectTransform>();
    // Loops of -1 with Yoyo alternate 1 to 1.1 and back, 1 s per leg; the id is the base _tag.
    rt.DOScale(1.1f, 1f).SetEase(Ease.InOutCubic).SetId(_tag).SetLoops(-1, LoopType.Yoyo).SetDelay(5f);

    UnityEvent backButtEvent = new UnityEvent();
    backButtEvent.AddListener(Exit);
    SingletonMonoBehavior<AndroidBackButton>.instance.Set(new BackButtonEvent( backButtEvent, BackButtonEventType.CLOSE_MODAL));

    if (parms.ContainsKey("customMessage")) {
      string message = (string) parms["customMessage"];
      UpdateText(message);
    }

	}
  
  private void UpdateText(string s) {
    var localizer = transform.Find("Frame/Hole/Message").GetComponent<KTLocalize>();
    localizer.UpdateText(s, false);
  }
  
  
  
  public override void OnDestroy() {
    SingletonMonoBehavior<AndroidBackButton>.instance.Unset();
    base.OnDestroy();
  }
  

  
}
