/*
 * Runs while purchasing is not ready. It retries initialization behind a twirler modal, then
 * either reports PURCHASES_READY and exits, or fades in a retry panel that explains the problem.
 * FixIssue runs under _fixTag and the panel fades under _fadeTag; retry and give-up kill both
 * tags. Retry starts FixIssue again, while give-up reports CANCELLED and exits. When the network
 * comes back during a run, FixIssue restarts itself.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using Shop;
using TMPro;
using MEC;

public class Modal_Purchases_Init_Messages : AppModal {

    private string _fixTag;
    CanvasGroup _retryGroup;
    private string _fadeTag;
    KTLocalize _errorMessageLocalizer;

    ModalCallback _cb;

    private bool _canRetry;
	
    //There's an unknown error in the initialization step so retry
    public override void Init(ModalType modalType, ModalCallback cb, Dictionary<string, object> parms, AppOverlay overlay) {
    	_fixTag = Routines.GetTag(this, "conn");
		_fadeTag = Routines.GetTag(this, "fade");

    	_retryGroup = transform.Find("RetryMessage").GetComponent<CanvasGroup>();
    	_errorMessageLocalizer = transform.Find("RetryMessage/Message").GetComponent<KTLocalize>();

    	_cb = cb;
    	base.Init(modalType, cb, parms, overlay);
		
    	Hide();
        Enter(false);

        // The retry panel starts invisible, so the first diagnosis shows only the twirler.
        _retryGroup.alpha = 0;
        Timing.RunCoroutine(FixIssue(), _fixTag);
	}

    public bool EverythingIsOK() {
		if (SingletonMonoBehavior<Purchases>.instance._state == Purchases.State.READY) {
		    return true;   
		}
		return false;
	}

    /// <summary>
    /// Unity's reachability flag only says whether a network route exists, not whether the store
    /// can be reached.
    /// </summary>
    private bool HaveInternet() { return !(Application.internetReachability == NetworkReachability.NotReachable); }

	private string GetReasonPurchasesNotReady() {
		if (SingletonMonoBehavior<Purchases>.instance._state == Purchases.State.READY) {
		    Debug.LogError("Shouldn't be here if ready.");
		}
		// Gives the IAP service's last init failure as text. An error is logged if this is called
		// while already READY.
		return SingletonMonoBehavior<IAPService>.instance._lastInitFailReason.ToString();
	}
    
	//This could be expanded to do other fixes, but currently it just retries.
	public IEnumerator<float> FixIssue() {
		print("Purchases init: Diagnosing...");
		// Taken before any waiting, so the check after the wait can tell that the network came
		// back during this run.
		bool hadInternet = HaveInternet();

	    Routines.Kill(_fadeTag);
        _retryGroup.DOFade(0.0f, 0.5f).SetId(_fadeTag);        

		AppModal twirlerModal = SingletonMonoBehavior<ModalManager>.instance.ShowModal(ModalType.TWIRLER, new ModalCallback(), null);

		yield return Timing.WaitForSeconds(1.0f);

		if (EverythingIsOK()) {
			print("Purchases init: Everything was ok, skipping fix...");
		}

		if (!HaveInternet()) {
			//networking - wait up to 4 sec
			print("Purchases init: Waiting for internet");
			float counter = 0;
			// Polls every 0.25 s and stops at 4 s (16 polls) or as soon as the network is
			// reachable.
			while (counter < 4.0f && !HaveInternet()) {
				counter += 0.25f;
				yield return Timing.WaitForSeconds(0.25f);
			}
		} else {
			//try to initialize purchasing store systems - wait up to 4 sec
			print("Purchases init: Reinitializing");
			SingletonMonoBehavior<Purchases>.instance.TryToInitialize();
			float counter = 0;
			// Same 16-poll limit, ending early once the purchase state reaches READY.
			while (counter < 4.0f && !EverythingIsOK()) {
				counter += 0.25f;
				yield return Timing.WaitForSeconds(0.25f);
			}
		}

		twirlerModal.Exit();

		// The new run takes the same tag and this one ends. The panel stays hidden because the new
		// run fades it out first.
		if (!hadInternet && HaveInternet()) {
			//Internet status changed so re-diagnose
			print("Purchases init: Internet fixed, checking again.");
			Timing.RunCoroutine(FixIssue(), _fixTag);
			yield break;
		}

        Routines.Kill(_fadeTag);
        _retryGroup.DOFade(1.0f, 0.5f).SetId(_fadeTag);        

		_canRetry = true;
			
		//Purchases seems OK and we're ready
		if (EverythingIsOK()) {
			print("Purchases init: All good!.");
			_cb.Invoke(Response.PURCHASES_READY, this);
			Exit();
			yield break;
		}


		//Something went wrong (Internet, store access) so tell the user what the problem is.
		if (!HaveInternet()) {
			print("Purchases init: Still no internet!");
			_errorMessageLocalizer.ChangeKeyAndUpdate("MODAL_SCORE_NO_INTERNET", false);
		} else {
			print("Purchases init: Not ready!");
			// Builds the server-error text, a newline, then the IAP failure reason.
			string message = Translation.instance.Get("MODAL_SCORE_SERVER_ERROR");
			message += "\n" + GetReasonPurchasesNotReady();
			_errorMessageLocalizer.UpdateText(message, false);
		}
	
	}

	public void OnHitRetry() {
		print("Purchases init: Retrying.");

		// Both tags are killed before restarting, so an older run cannot finish later and
		// overwrite the message or the fade.
		_canRetry = false;
        Routines.Kill(_fadeTag);
		Routines.Kill(_fixTag);
		Timing.RunCoroutine(FixIssue(), _fixTag);
	}

	public void OnHitGiveUp() {
		Routines.Kill(_fadeTag);
		Routines.Kill(_fixTag);
		print("Purchases init: Gave up. Cancelled purchase action. Sadness.");
		_cb.Invoke(Response.CANCELLED, this);
    	Exit();
	}

}
