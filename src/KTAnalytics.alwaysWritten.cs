/*
 * Sends currency, purchase and design events to GameAnalytics, and counts how many minutes the app
 * has been open in stored prefs. Init reads its flags and setup task from a positional list,
 * starts the minute counter and reports the task as complete. Every reporting method writes a
 * debug log first, then returns before calling the SDK if _disabled is set. The Event overloads
 * build a colon-joined path that begins with the current scene or game name.
 */
using System.Text.RegularExpressions;
using UnityEngine;
using System.Collections;
using MEC;
using System;
using System.Collections.Generic;
using GameAnalyticsSDK;
using Shop;

public class KTAnalytics : SingletonMonoBehavior <KTAnalytics> {
	public bool _debug = false;
	public bool _disabled = false;

	string _microCurrencyName = "GoldCoins";
	string _itemTypeName = "GoldCoins2";

	void Log(object msg) {
		if (!_debug) {
			return;
		}
		Debug.Log("ANALYTICS: " + msg.ToString());
	}

	/// <summary>
	/// Removes every character other than word characters, colons and spaces. For example,
	/// "shop:buy-game!" becomes "shop:buygame".
	/// </summary>
	string Sanitize (string input) {
		//Use this, which doesn't generate the fucked up "\\W" worse-than-regular-expression-language that never works: DDDDD_<::::>
		return System.Text.RegularExpressions.Regex.Replace(input, @"[^\w\:\ ]", string.Empty);
	}	

	public void OnAwake() {
		if (SingletonMonoBehavior<App>.instance._noAnalytics) {
			return;
		}
		GameAnalytics.Initialize();
	}

	/// <summary>
	/// The list is positional: [0] is the debug flag, [1] is the disabled flag and [2] is the
	/// SetupTask. A missing entry or a wrong type throws on the cast.
	/// </summary>
	public void Init(List<object> parms) {
		_debug      = (bool)parms[0];
		_disabled   = (bool)parms[1];

		Log("Init.");

		Timing.RunCoroutine(LogMinutesOpen());
		var myTask	= (SetupTask)parms[2];		
		SingletonMonoBehavior<App>.instance.TaskComplete(myTask);
	}

	/// <summary>
	/// The counter continues from the stored value. Each pass increments it, stores it at once and
	/// then waits 60 seconds. Once the counter reaches 15 the routine ends without storing, so the
	/// stored value stops at 14. Starting from 0, it stores 1 straight away and 2 a minute later.
	/// </summary>
	IEnumerator<float> LogMinutesOpen() {
		int counter = DB.GetPref<int>(DBKey.APP_MINUTES_OPEN, 0);
		while (true) {
			counter++;
			if (counter >= 15) {
				yield break;
			}
			DB.SetPref <int> (DBKey.APP_MINUTES_OPEN, counter);
			yield return Timing.WaitForSeconds(60f);
		}
	}

	int GetHoursSinceInstall() {
		// If no install time is stored, the default of 0 makes the result the number of hours
		// since the Unix epoch.
		long installTime = DB.GetPref <long> (DBKey.APP_INSTALL_TIME, 0);
		long timeNow = TimeUtils.GetUnixTime();

		long timeDiff = timeNow - installTime;
		long minutes = timeDiff / 60;
		long hours = minutes / 60;

		//Floor to an int, so that we can say smooth integer things about how long folks have been here or not.
		return Mathf.FloorToInt(hours);
	}

	public void OnBoughtCoins(string id) {
		var prod = Purchases.instance.FindIAPProduct(id);
		if (prod == null) {
			Log("Could not record bought coins for id " + id  + " because it seemed not to exist.");
			return;
		}

		Log("Bought " + prod._coinValue + " coins via " + id);

		//Report to analytics.
		if (_disabled) {
			return;
		}
		GameAnalytics.NewResourceEvent(GAResourceFlowType.Source, _microCurrencyName, prod._coinValue, _itemTypeName, id + "");
	}

	public void OnEarnedCoins(int amount, DBKey goalKey) {
		Log("Earned " + amount + " coins b/c " + goalKey);
		//Report to analytics.
		if (_disabled) {
			return;
		}
		GameAnalytics.NewResourceEvent(GAResourceFlowType.Source, _microCurrencyName, amount, _itemTypeName, goalKey.ToString());
	}

	public void OnPurchase_UseCoins (IAPProduct prod) {
		if (prod._coinPrice <= 0) {
			Debug.LogError("Tried to analytics purchase with zero coins. Error!");
		}

		Log("Spent " + prod._coinPrice + " coins b/c " + prod._id);

		if (_disabled) {
			return;
		}
		GameAnalytics.NewResourceEvent(GAResourceFlowType.Sink, _microCurrencyName, prod._coinPrice, _itemTypeName, prod._id.ToString());	
	}
	
	/// <summary>
	/// The path is location:category:action. Only the sanitized path goes to the SDK, and a value,
	/// when given, is sent as a float.
	/// </summary>
	public void Event(string location, string category, string action, int? value = null) {
        string raw = location + ":" + category + ":" + action;
        var sanitized = Sanitize(raw);
        if (sanitized != raw) {
            Log ("You had a dirty path, we think. " + raw + " ---> " + sanitized);
        }

        Log("Logged event: " + raw + ", val=" + value);
        if (_disabled) {
            return;
        }
		//If the event has a value, log it differently than a non-quanta-linked event.
		if (!value.HasValue) {
			GameAnalytics.NewDesignEvent(sanitized);
		} else {
			GameAnalytics.NewDesignEvent(sanitized, (float)(value.Value));
		}
	}

	public void Event(string category, string action, int? value = null) {
		var living = SingletonMonoBehavior<App>.instance._currentScene.ToString();

		LivingRoomGame? game = LivingRoomUtils.GetLivingRoomGame(SingletonMonoBehavior<App>.instance._currentScene, false);
		// The scene name is used unless the scene is a game scene, in which case the game name
		// replaces it.
		if (LivingRoomUtils.IsGameScene(SingletonMonoBehavior<App>.instance._currentScene)) {
			living = game.ToString();
		}

		Event(living, category, action, value);
	}

	public void Event_ReachLevel(int ndx) {
		LivingRoomGame? game = LivingRoomUtils.GetLivingRoomGame(SingletonMonoBehavior<App>.instance._currentScene, false);
		if (game == null) {
			Debug.LogError("Could not use Reachlevel function when not in a game.");
		}
		var pad = StringUtils.ZFillNumber(ndx, "0", 3);
		Event("reach_lvl", pad, null);
	}

	public void Event_GoalComplete(DBKey goalKey) {
		const string SKIP = "GOAL_";
		// This expects the key name to start with "GOAL_": GOAL_FIRST_WIN becomes "FIRST_WIN". A
		// name shorter than five characters throws.
		var key = goalKey.ToString().Remove(0, SKIP.Length);
		var mins = DB.GetPref<int>(DBKey.APP_MINUTES_OPEN, 0);
		var pad = StringUtils.ZFillNumber(mins, "0", 2);
		Event("goals", key + ":" + pad, null);
	}

	public void Event_BoughtGame(string id) {
		var hours = GetHoursSinceInstall();
		// Two events are sent. The first carries the hours since install as its value. The second
		// puts the item id in the action slot.
		Event("shop", "buygame", hours);
		Event("shop", "bought:game", id, null);
	}

	public void Event_BoughtFurniture(string id) {
		var hours = GetHoursSinceInstall();
		Event("shop", "buyfurn", hours);
		Event("shop", "bought:furniture", id, null);
	}

	public void OnPurchase_UseMoney(IAPProduct prod) {
        // The localized price is scaled to hundredths and rounded, so 0.99 becomes 99.
        var iUnitedStatesCents = (int)Math.Round(prod._meta_localizedPrice * 100);
        Log("Spent " + prod._meta_localizedPriceString + " b/c " + prod._id);
        if (_disabled) {
            return;
        }
        GameAnalytics.NewBusinessEventGooglePlay(prod._meta_iso_currencyCode,
            iUnitedStatesCents,
            prod._type.ToString(),
            prod._id,
            "lr",
            prod._receipt,
            prod._receipt);
    }
}
