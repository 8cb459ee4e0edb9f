/*
 * Instantiates modal dialogs from prefabs chosen by ModalType, each with its own overlay, as
 * children of this object, and keeps both in two lists added to in step. ShowModal hooks
 * ListenerForAllModals onto every caller's callback. That listener sends selected responses to
 * analytics, pauses or resumes routines, and destroys a modal when it reports COMPLETE. Destroyed
 * modals stay in the list and compare equal to null, and the lookups skip them. Init must run
 * before ShowModal, since it creates the modal list.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System.Linq;

public class ModalManager : SingletonMonoBehavior<ModalManager> {
	
	public bool _debugModals;
	
	public AudioClip[] _modalSounds;
	
	public GameObject _modal_overlay;
	public GameObject _modal_highScore_prefab;
	public GameObject _modal_pauseMenu_prefab;
	public GameObject _modal_signatureWelcome_prefab;
	public GameObject _modal_settings_prefab;
	public GameObject _modal_room_tutorial_yes_no;
	public GameObject _modal_play_new_game_yes_no;
	public GameObject _modal_achievement;
	public GameObject _modal_twirler;
	public GameObject _modal_place_furniture_now_yes_no;
	public GameObject _modal_coin_shop;
	public GameObject _modal_remove_furniture_yes_no;
	public GameObject _modal_cannotPlace_yes_no;
	public GameObject _modal_goals;
	public GameObject _modal_demoTimer;
	public GameObject _modal_demoExit;
	public GameObject _modal_randomExcuse;
	public GameObject _modal_tutorialSpotlight;
	public GameObject _modal_reviewFunnel;
	public GameObject _modal_purchaseInitMessages;
	
	/// <summary>
	/// Set by ShowModal to the callback of the most recently shown pause menu.
	/// </summary>
	[HideInInspector] public ModalCallback _pauseCallback; //kinda hacky, but telling menu what to do onClose is reathless
	
	/// <summary>
	/// Routine tag made in Init; ListenerForAllModals kills routines under it when a modal
	/// completes.
	/// </summary>
	string _tag;
	SetupTask _thisTask;
	public List<AppModal> _modalsMade; //list of, essentially, canvases
	public List<AppOverlay> _overlaysMade;
	
	/// <summary>
	/// Only responses in this list reach analytics; COMPLETE, PAUSE and RESUME are not among them.
	/// </summary>
	private List<AppModal.Response> interestingResponsesForAnalytics;
	
	public ModalManager() {
		List<AppModal.Response> responses = new List<AppModal.Response>();
		responses.Add(AppModal.Response.ERR_UNKNOWN_MODAL_TYPE);
		responses.Add(AppModal.Response.REPLAY);
		responses.Add(AppModal.Response.CONTACTING_NETWORK);
		responses.Add(AppModal.Response.INELIGIBLE);
		responses.Add(AppModal.Response.YES);
		responses.Add(AppModal.Response.NO);
		responses.Add(AppModal.Response.SETTINGS_NEXT_LANGUAGE);
		responses.Add(AppModal.Response.SETTINGS_GAMES_RESET);
		responses.Add(AppModal.Response.SETTINGS_MAKE_SIGNATURES);
		responses.Add(AppModal.Response.SETTINGS_CREDITS);
		responses.Add(AppModal.Response.SETTINGS_TOGGLE_MUSIC);
		responses.Add(AppModal.Response.SETTINGS_RATING);
		interestingResponsesForAnalytics = responses;
	}
	
	/// <summary>
	/// Expects parms[1] to be this manager's SetupTask, and reports it complete at once.
	/// </summary>
	public void Init(List<object> parms) {
		_modalsMade = new List<AppModal> ();
		_tag = StringUtils.MakeTag("ModalManager");
		_thisTask = (SetupTask)parms [1];

		SingletonMonoBehavior<App>.instance.TaskComplete (_thisTask);

		CanvasScaler canvasScaler = GetComponent<CanvasScaler> ();
		DeviceInfo device = SingletonMonoBehavior<App>.instance._device;
		// On devices thinner than an iPhone in landscape, the reference width becomes 200 while
		// the reference height is kept.
		if (device.ThinnerThan(DeviceType.APPLE_IPHONE_LANDSCAPE)) {
			canvasScaler.referenceResolution = new Vector2 (200, canvasScaler.referenceResolution.y);
		}
	}
	
	public void OnLeaveScene() {
		ModalManager.instance.KillModals ();
	}
	
	public void OnEnterScene() {
		if (SingletonKTBehavior<SoundLibrary>.instance == null) {
			Debug.LogWarning ("No sound library in scene: " + SingletonMonoBehavior<App>.instance._currentScene + ", so could not add modal sounds.");
			return;
		}

		// Counts only the clips the library reports as added; the count is used for the debug
		// message.
		int count = 0;
		foreach (AudioClip sound in _modalSounds) {
			if (SingletonKTBehavior<SoundLibrary>.instance.AddSound (sound)) {
				count++;
			}
		}
		
		if (SingletonMonoBehavior<App>.instance._debugSounds) {
			print ("Modal Manager: Added " + count + " sounds for this scene.");
		}
	}

	/// <summary>
	/// Walking from the end returns the most recently shown modal of type t. Entries destroyed
	/// after COMPLETE compare equal to null under Unity's object equality, so they are skipped.
	/// </summary>
	public AppModal FindActiveModal(ModalType t) { 
		//search backwards, but check alive first
		for (int i = _modalsMade.Count - 1; i >= 0; i--) {
			AppModal m = _modalsMade[i];
			if (m == null || m._modalType != t) {
				continue;
			}
			
			return m;
		}
		if (_debugModals) {
			Debug.LogError("MODAL MANAGER: Searched for modal of type: " + t + ", but had none. Returning null.");
		}
		return null;
	}

	/// <summary>
	/// Only the newest entry is checked: if the last modal shown has been destroyed, this returns
	/// false even when an older one is still alive.
	/// </summary>
	public bool HasActiveModal() {
        int count = _modalsMade.Count;
        if (count == 0 || _modalsMade[count-1] == null) {
            return false;
        }
        return true;
    }
    	
	public void KillModals() {
		//kill all current modal screens
		if (_modalsMade != null) {
			// Reads _overlaysMade with the same index, which relies on ShowModal adding one
			// overlay for every modal it adds.
			for (int i = 0; i < _modalsMade.Count; i++) { 
				if (_modalsMade[i] != null) {
					Destroy (_modalsMade[i].gameObject);
				}
				if (_overlaysMade[i] != null) {
					Destroy (_overlaysMade[i].gameObject);
				}
			}
		}
		_modalsMade = new List<AppModal>();
		_overlaysMade = new List<AppOverlay>();
	}  
	  
	public AppModal ShowModal (ModalType modalType, ModalCallback cb = null, Dictionary<string, System.Object> parms = null) {
		// Null arguments become an empty callback and an empty dictionary, so modals can read
		// parms without null checks.
		cb = (cb == null ? new ModalCallback () : cb);
		parms = (parms == null ? new Dictionary<string, System.Object> () : parms);
		
		// Added on every call, so the manager's cleanup and analytics run for each modal whatever
		// callback the caller passed.
		cb.AddListener (ListenerForAllModals); //always attaching a custom one to this, internally
		
		GameObject newModal = null;
		if (modalType == ModalType.HIGH_SCORE) {
			newModal = _modal_highScore_prefab;
		} else if (modalType == ModalType.PAUSE_MENU) {
			newModal = _modal_pauseMenu_prefab;
			_pauseCallback = cb;
		}  else if (modalType == ModalType.SIGNATURE_WELCOME) {
			newModal = _modal_signatureWelcome_prefab;
		} else if (modalType == ModalType.SETTINGS_MENU) {
			newModal = _modal_settings_prefab;
		} else if (modalType == ModalType.ROOM_TUTORIAL_YES_NO) {
			newModal = _modal_room_tutorial_yes_no;
		} else if (modalType == ModalType.PLAY_NEW_GAME_YES_NO) {
			newModal = _modal_play_new_game_yes_no;
		} else if (modalType == ModalType.ACHIEVEMENT) {
			newModal = _modal_achievement;
		} else if(modalType == ModalType.TWIRLER) { 
			newModal = _modal_twirler;
		} else if (modalType == ModalType.PLACE_FURNITURE_NOW_YES_NO) {
			newModal = _modal_place_furniture_now_yes_no;
		} else if (modalType == ModalType.COIN_SHOP) {
			newModal = _modal_coin_shop;
		} else if (modalType == ModalType.REMOVE_FURNITURE_YES_NO) {
			newModal = _modal_remove_furniture_yes_no;
		} else if (modalType == ModalType.CANNOT_PLACE_YES_NO) {
			newModal = _modal_cannotPlace_yes_no;
		} else if (modalType == ModalType.GOALS) {
			newModal = _modal_goals;
		} else if (modalType == ModalType.DEMO_TIMER) {
			newModal = _modal_demoTimer;
		} else if (modalType == ModalType.DEMO_EXIT) {
			newModal = _modal_demoExit;
		} else if (modalType == ModalType.RANDOM_EXCUSE) {
			newModal = _modal_randomExcuse;
		} else if (modalType == ModalType.TUTORIAL_SPOTLIGHT) {
			newModal = _modal_tutorialSpotlight;
		} else if (modalType == ModalType.REVIEW_FUNNEL) {
			newModal = _modal_reviewFunnel;
		} else if (modalType == ModalType.PURCHASE_INIT_MESSAGES) {
			newModal = _modal_purchaseInitMessages;
		}
		
		// Reached both for a type not listed above and for a listed type whose prefab field is
		// unassigned. The callback then gets ERR_UNKNOWN_MODAL_TYPE with a null modal, and nothing
		// is instantiated.
		if (newModal == null) {
			Debug.LogWarning ("Didn't know how to show a modal of type " + modalType);
			cb.Invoke (AppModal.Response.ERR_UNKNOWN_MODAL_TYPE, null);
			return null;
		}
		
		// The overlay is instantiated before the modal, so it comes earlier among this object's
		// children and Unity UI draws it beneath the modal.
		AppOverlay overlay = (Instantiate (_modal_overlay, transform)).GetComponent<AppOverlay> ();
		overlay.name = "Overlay_"+modalType;
		
		RectTransform modalRoot = Instantiate (newModal, transform).GetComponent<RectTransform> ();
		AppModal modal = modalRoot.GetComponent<AppModal> ();
		modal.gameObject.name = newModal.name;

		modalRoot.SetLayerRecursively ("3D_UI", true);
		overlay.transform.SetLayerRecursively ("3D_UI", true);
		
		_overlaysMade.Add (overlay);
		
		// The overlay takes its colour from the modal prefab and is then handed into modal.Init,
		// so it has to be set up before the modal.
		overlay.Init (modal._overlayColor, true);
		overlay.FadeOut (0);
		modal.Init (modalType, cb, parms, overlay);
		
		_modalsMade.Add (modal);
		
		return modal;
	}

	public void ClearAllModals() {
		// Nulls are filtered out first, so Destroy is called only on modals that still exist.
		_modalsMade = _modalsMade.Where(x => x != null).ToList();
		for (int i = _modalsMade.Count - 1; i >= 0; i--) {
			Destroy(_modalsMade[i].gameObject);
		}
		// The overlays go too, so both lists start empty and line up again.
		foreach (AppOverlay overlay in _overlaysMade.Where(x => x != null)) {
			Destroy(overlay.gameObject);
		}
		_modalsMade = new List<AppModal>();
		_overlaysMade = new List<AppOverlay>();
	}
	
	public void ListenerForAllModals(AppModal.Response response, AppModal modal) {
		if (_debugModals) {
			// modal is null for ERR_UNKNOWN_MODAL_TYPE, so this log would throw on that response.
			Debug.Log ("MODAL MANAGER: Got " + response + " response from " + modal.gameObject.name);
		}

		// The event carries the modal's type and time since start, or "none" and 0 when the
		// response came without a modal.
		if (interestingResponsesForAnalytics.Contains(response)) {
			KTAnalytics.instance.Event("modal", modal == null ? "none" : modal._modalType.ToString(), response.ToString(), modal == null ? 0 : modal.GetTimeSinceStart());
		}
		
		// The modal is destroyed but its entry stays in _modalsMade, where it compares equal to
		// null from then on.
		if (response == AppModal.Response.COMPLETE) {
			//perform cleanup
			modal._overlay.FadeOut ();
			Routines.Kill (_tag);
			Destroy (modal.gameObject);
		} else if (response == AppModal.Response.PAUSE) {
			Routines.PauseAll ();
		} else if (response == AppModal.Response.RESUME) {
			Routines.ResumeAll();
		}
	}
}
