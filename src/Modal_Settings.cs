/*
 * Builds a settings grid with one button per Response, taken from parms["settingsButtons"] or, if
 * that key is missing, from a fallback list of eight. A click stores the Response in
 * _lastButtonHit, passes it and this modal to the callback, and then rebuilds every label and icon
 * so that pref-driven entries such as music reflect the new value. _itemsToMake, _itemsMade,
 * _iconImages and _buttonImages are kept index-aligned and filled in the same loop. The screen
 * also collects a hidden sequence of secret-button presses; if the sequence matches, the menu is
 * made accessible, and if no press comes for 5 seconds, the sequence is cleared. The back button
 * runs Exit until OnDestroy unsets it.
 */
using UnityEngine;
using UnityEngine.Events;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using MEC;
using TMPro;

public class Modal_Settings : AppModal 
{
	ModalCallback _cb;
	public GameObject _settingsOptionPrefab;
	public List<Sprite> _icons;
	public List<Image> _buttonImages;

	public List<Response> _itemsToMake;
	public List<GameObject> _itemsMade;
	List<Image> _iconImages;

	RectTransform _gridContainer;

	/// <summary>
	/// OnHitSecretButton compares its accumulated input against this whole string, so only an
	/// exact, complete match counts.
	/// </summary>
	string _requiredCode = "SWSWSWNWNWNWSESESE";

	string _secretTag;
	string _secretCodeEntered;

	[HideInInspector]
	public Response _lastButtonHit;

	public override void Init(ModalType modalType, ModalCallback cb, Dictionary<string,object> parms, AppOverlay overlay)
	{
		// Groups the reset coroutine under one tag so that each new press can cancel the pending
		// reset.
		_secretTag = Routines.GetTag(this, "secret");

		base.Init(modalType, cb, parms, overlay);

		Hide();
		Enter(false);

		if(parms.ContainsKey("settingsButtons"))
		{
			_itemsToMake = (List<Response>)parms["settingsButtons"];
		}
		else
		{
			Debug.LogWarning("No buttons sent to settings.");
			_itemsToMake = new List<Response>()
			{
				Response.SETTINGS_NEXT_LANGUAGE,
				Response.SETTINGS_GAMES_RESET,
				Response.SETTINGS_MAKE_SIGNATURES,
				Response.SETTINGS_CREDITS,
				Response.SETTINGS_TOGGLE_MUSIC,
				Response.SETTINGS_RATING,
				Response.SETTINGS_GOALS_MODAL,
				Response.SETTINGS_RESTORE_PURCHASES
			};
		}

		_iconImages = new List<Image>();
		// _itemsMade is not recreated here, so new items are added to the serialized list as it
		// is.
		_buttonImages = new List<Image>();

		_cb = cb;

		_gridContainer = transform.Find("Hole").Find("ScrollRect").Find("Container").GetComponent<RectTransform>();

		UnityEvent back = new UnityEvent();
		back.AddListener(Exit);
		SingletonMonoBehavior<AndroidBackButton>.instance.Set(new BackButtonEvent(back, BackButtonEventType.CLOSE_MODAL));

		for(int i = 0; i < _itemsToMake.Count;i++)
		{
			GameObject go = Instantiate(_settingsOptionPrefab, _gridContainer);

			_itemsMade.Add(go);

			Button but = go.transform.Find("Button").GetComponent<Button>();

			Image icon = but.transform.Find("Icon").GetComponent<Image>();

			_buttonImages.Add(but.transform.GetComponent<Image>());

			_iconImages.Add(icon);

			// A C# for loop shares one variable across all iterations; without this copy, every
			// closure would read i after the loop ends, which equals Count, and would index past
			// the list.
			int ndx = i;
			but.onClick.AddListener(() => {
				_lastButtonHit = _itemsToMake[ndx];
				_cb.Invoke(_itemsToMake[ndx], this);
				// The labels and icons are refreshed after the callback, so any pref it changed,
				// such as music on or off, shows right away.
				UpdateAllText(); 
				UpdateAllIcons();
			});
		}

		UpdateAllText();
		UpdateAllIcons();

		// The label shows the app's nickname followed by Application.version, separated by a
		// space.
		transform.Find("versionNum").GetComponent<TextMeshProUGUI>().text = SingletonMonoBehavior<App>.instance._versionNickname + " " + Application.version;
	}

	/// <summary>
	/// Searches _icons linearly by sprite name. If nothing matches, it logs an error and returns
	/// null, which leaves that button's icon sprite unset.
	/// </summary>
	Sprite FindIcon(string name)
	{
		foreach(Sprite sprite in _icons)
		{
			if(name == sprite.name)
			{
				return sprite;
			}
		}

		Debug.LogError("No icon with name: " + name + " available for settings!");
		return null;
	}

	public void OnHitSecretButton(string s)
	{
		Routines.Kill(_secretTag);

		// Presses build up only while each one comes within 5s of the last. A wrong press ruins
		// the sequence, and no later press can match until the reset clears it.
		_secretCodeEntered += s;
		if(_secretCodeEntered == _requiredCode)
		{
			SingletonKTBehavior<SoundLibrary>.instance.PlaySound("CaChing");
			SingletonMonoBehavior<App>.instance._menu.MakeAccessible(true);
		}
		else
		{
			// The new reset replaces the one killed above, so the 5s countdown restarts with every
			// press that does not match.
			Timing.RunCoroutine(SecretResetRoutine(), _secretTag);
		}
	}

	IEnumerator<float> SecretResetRoutine()
	{
		yield return Timing.WaitForSeconds(5.0f);
		_secretCodeEntered = string.Empty;

		SingletonKTBehavior<SoundLibrary>.instance.PlaySound("UIButton", 0f);
	}

	public void UpdateAllIcons()
	{
		for(int i = 0; i < _itemsToMake.Count; i++)
		{
			Response resp = _itemsToMake[i];

			Sprite icon = null;
			if(resp == Response.SETTINGS_TOGGLE_MUSIC)
			{
				bool music = DB.GetPref<bool>(DBKey.SETTINGS_MUSIC_ON, true);
				icon = FindIcon(music ? "set_music" : "set_nomusic");
			}
			else if(resp == Response.SETTINGS_CREDITS)
			{
				icon = FindIcon("set_credits");
			}
			else if(resp == Response.SETTINGS_GAMES_RESET)
			{
				icon = FindIcon("set_reset");
			}
			else if(resp == Response.SETTINGS_MAKE_SIGNATURES)
			{
				icon = FindIcon("set_signature");
			}
			else if(resp == Response.SETTINGS_RATING)
			{
				icon = FindIcon("set_rating");
			}
			else if(resp == Response.SETTINGS_NEXT_LANGUAGE)
			{
				icon = FindIcon("set_language");
			}
			else if(resp == Response.SETTINGS_GOALS_MODAL)
			{
				icon = FindIcon("icon_coin");
			}
			else if(resp == Response.SETTINGS_RESTORE_PURCHASES)
			{
				icon = FindIcon("icon_undo");
			}

			// Every icon is drawn white at 75% opacity.
			_iconImages[i].color = new Color(1.0f, 1.0f, 1.0f, .75f);

			Color c = ColorUtils.HexToRGB("#FF9F33");
			Color c2 = ColorUtils.HexToRGB("#8888FF");

			// Spreads a gradient across the buttons from #FF9F33 to #8888FF. With 8 items, i=0
			// gives 0, i=7 gives 1, and i=3 gives 3/7, about 0.43.
			float amt = (float)i / (float)(_itemsToMake.Count - 1);

			_buttonImages[i].color = Color.Lerp(c, c2, amt);

			_iconImages[i].sprite = icon;
		}
	}

	public void UpdateAllText()
	{
		// This loops over _itemsMade but reads _itemsToMake at the same index, which relies on
		// Init having filled both lists in the same order.
		for(int i =0; i < _itemsMade.Count; i++)
		{
			Transform trans = _itemsMade[i].transform;
			KTLocalize text = trans.transform.Find("TextPanel").Find("TextArea").Find("Text").GetComponent<KTLocalize>();

			Response resp = _itemsToMake[i]; 

			if(resp == Response.SETTINGS_TOGGLE_MUSIC)
			{
				bool music = DB.GetPref<bool>(DBKey.SETTINGS_MUSIC_ON, true);
				// The music label key ends in ON or OFF, read from the same pref and default
				// (true) that UpdateAllIcons uses.
				text._translationKey = "MODAL_SETTINGS_MUSIC_" + (music ? "ON" : "OFF");
			}
			else if(resp == Response.SETTINGS_CREDITS)
			{
				text._translationKey = "MODAL_SETTINGS_CREDITS";
			}
			else if(resp == Response.SETTINGS_GAMES_RESET)
			{
				text._translationKey = "MODAL_SETTINGS_GAME_RESET";
			}
			else if(resp == Response.SETTINGS_MAKE_SIGNATURES)
			{
				text._translationKey = "MODAL_SETTINGS_MAKE_SIGNATURES";
			}
			else if(resp == Response.SETTINGS_RATING)
			{
				text._translationKey = "MODAL_SETTINGS_RATING";
			}
			else if(resp == Response.SETTINGS_NEXT_LANGUAGE)
			{
				text._translationKey = "MODAL_SETTINGS_LANGUAGE";
			}
			else if(resp == Response.SETTINGS_GOALS_MODAL)
			{
				text._translationKey = "MODAL_SETTINGS_GOALS_MODAL";
			}
			else if(resp == Response.SETTINGS_RESTORE_PURCHASES)
			{
				text._translationKey = "MODAL_SETTINGS_RESTORE_PURCHASES";
			}

			text.UpdateText(false);
		}
	}

	/// <summary>
	/// Clears the back-button binding that Init set.
	/// </summary>
	public override void OnDestroy()
	{
		SingletonMonoBehavior<AndroidBackButton>.instance.Unset();
		base.OnDestroy();
	}
}
