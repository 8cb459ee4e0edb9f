/*
 * Yes/no dialog that reports YES or NO through its callback and then exits; the yes button pulses,
 * and Android back counts as yes.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.Events;

public class Modal_YesNo : AppModal {
	
	public string _yesButtonName = "YesButton";
	
	private ModalCallback _cb;
	string _bulgeTag;
	
	public Modal_YesNo() { 
	}
	
	public override void Init(ModalType modalType, ModalCallback cb, System.Collections.Generic.Dictionary<string, System.Object> parms, AppOverlay overlay) {
		base.Init(modalType, cb, parms, overlay);
		
		// Optional parms: yesButtonName picks which child pulses, and customMessage replaces the
		// text under Frame/Hole/Message.
		if (parms.ContainsKey("yesButtonName")) {
			_yesButtonName = (string)parms["yesButtonName"];
		}

		if (parms.ContainsKey("customMessage")) {
			string customMessage = (string)parms["customMessage"];
			KTLocalize message = transform.Find("Frame").Find("Hole").Find("Message").GetComponent<KTLocalize>();
			message.UpdateText(customMessage, false);
		}
		_bulgeTag = Routines.GetTag(this, "yesno");
		
		_cb = cb;
		
		Hide();
		Enter(false);
		
		var yesButton = transform.Find(_yesButtonName);
		if (yesButton != null) {
			// After a 5 s delay the button scales to 1.05 over 1 s and back, looping forever under
			// _bulgeTag.
			yesButton.GetComponent<RectTransform>().DOScale(1.05f, 1f).SetEase(Ease.InOutCubic).SetId(_bulgeTag).SetLoops(-1, LoopType.Yoyo).SetDelay(5f);
        }

		var backButtonEvent = new UnityEvent();
        // The Android back button answers yes, not no.
        backButtonEvent.AddListener(OnHitYes);
        SingletonMonoBehavior<AndroidBackButton>.instance.Set(new BackButtonEvent(backButtonEvent, BackButtonEventType.CLOSE_MODAL));
	}
	
	public void OnHitYes () {
		_cb.Invoke (AppModal.Response.YES, this);
		
		Exit();
	}
	
	public void OnHitNo () {
		_cb.Invoke (AppModal.Response.NO, this);
		
		Exit();
	}

    public override void OnDestroy() {
        // Releases the back-button binding set in Init before the base cleanup runs.
        SingletonMonoBehavior<AndroidBackButton>.instance.Unset();
        base.OnDestroy();
    }
}
