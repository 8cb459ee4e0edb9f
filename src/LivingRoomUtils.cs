/*
 * Static helpers for the living room and its mini-games. They build TextMeshPro sprite-tag strings
 * for coin and furniture counters and convert between shop product IDs, model names, the
 * LivingRoomGame enum, scenes and translation keys. They also count owned furniture from the room
 * stack stored as JSON in a pref. The scene mappings are chains of comparisons that log an error
 * and return a fallback for any scene they don't list. GetReplayScene and CanResetForGameShowFrom
 * are built from GetLivingRoomGame, GetGameScene and IsGameScene.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using LivingRoom;
using Newtonsoft.Json;
using UnityEngine;

public static class LivingRoomUtils
{
	/// <summary>
	/// Emits one sprite tag per decimal digit, using the digit itself as the sprite index: 305
	/// becomes &lt;sprite=3&gt;&lt;sprite=0&gt;&lt;sprite=5&gt;.
	/// </summary>
	public static string GetCoinNumbers(int score)
	{
		string digits = Mathf.RoundToInt(score).ToString();
		string result = string.Empty;
		for (int i = 0; i < digits.Length; i++)
		{
			result += "<sprite=" + digits[i] + ">";
		}
		return result;
	}

	public static string GetCoinCounterSpriteText(int score, string coinPosition = "before")
	{
		string result = string.Empty;
		// Any coinPosition other than "before" or "after" yields the digits with no <sprite=31>
		// tag.
		if (coinPosition == "before")
		{
			result += "<sprite=31>";
		}
		result += GetCoinNumbers(score);
		if (coinPosition == "after")
		{
			result += "<sprite=31>";
		}
		return result;
	}

	public static string GetTutorialTranslationKey(AppTutorialStep step)
	{
		// Concatenating the enum appends its name, so GO_SHOP gives ROOM_TUTORIAL_GO_SHOP.
		return "ROOM_TUTORIAL_" + step;
	}

	public static string GetCoinCounterSpriteText()
	{
		return GetCoinCounterSpriteText(SingletonKTBehavior<Wallet>.instance._coinsInWallet);
	}

	public static string GetFurnitureCounterSpriteText()
	{
		return GetFurnitureCounterSpriteText(GetFurnitureCount());
	}

	public static string GetFurnitureCounterSpriteText(int score)
	{
		string result = "<sprite=30>";
		string digits = Mathf.RoundToInt(score).ToString();
		for (int i = 0; i < digits.Length; i++)
		{
			// Digit sprites here are offset by 10 from the coin digits, so 27 becomes
			// <sprite=30><sprite=12><sprite=17>.
			result += "<sprite=" + (int.Parse(digits[i].ToString()) + 10) + ">";
		}
		return result;
	}

	/// <summary>
	/// Groups items by _id in first-appearance order, both across groups and within each group. The
	/// first element of each group is the one compared against. An empty input gives an empty list.
	/// </summary>
	public static List<List<OwnedItem>> SortOwnedItemsIntoCategories(List<OwnedItem> ownedItems)
	{
		List<List<OwnedItem>> categories = new List<List<OwnedItem>>();
		for (int i = 0; i < ownedItems.Count; i++)
		{
			string id = ownedItems[i]._id;
			bool found = false;
			for (int j = 0; j < categories.Count; j++)
			{
				if (categories[j][0]._id == id)
				{
					found = true;
					categories[j].Add(ownedItems[i]);
				}
			}
			if (!found)
			{
				List<OwnedItem> category = new List<OwnedItem>();
				category.Add(ownedItems[i]);
				categories.Add(category);
			}
		}
		return categories;
	}

	public static int GetFurnitureCount()
	{
		// A missing or null result, or a stack with no item list, counts as zero furniture.
		string pref = DB.GetPref(DBKey.ROOM_STACK, string.Empty);
		RoomStack stack = JsonConvert.DeserializeObject<RoomStack>(pref);
		if (stack == null)
		{
			return 0;
		}
		List<OwnedItem> ownedItems = stack._ownedItems;
		if (ownedItems == null)
		{
			return 0;
		}
		// Root_Floor and Root_BackWall entries are left out of the count.
		ownedItems = ownedItems.Where((OwnedItem x) => !IsRootFurnitureObject(x._model)).ToList();
		return ownedItems.Count;
	}

	public static string GetFurnitureModelNameFromID(string id)
	{
		// The prefix is removed by length and is not checked. An id shorter than the prefix throws
		// ArgumentOutOfRangeException.
		return id.Remove(0, Shop.IAPProducts._furnitureIDPrefix.Length);
	}

	public static LivingRoomGame GetLivingRoomGameFromID(string id)
	{
		// Upper-casing matches the enum names; GetIDFromLivingRoomGame lower-cases on the way out,
		// so the two conversions round-trip.
		string name = id.Remove(0, Shop.IAPProducts._gameIDPrefix.Length).ToUpper();
		return EnumUtils.Parse<LivingRoomGame>(name);
	}

	public static string GetIDFromFurnitureModel(string modelName)
	{
		return Shop.IAPProducts._furnitureIDPrefix + modelName;
	}

	public static string GetIDFromLivingRoomGame(LivingRoomGame g)
	{
		return Shop.IAPProducts._gameIDPrefix + g.ToString().ToLower();
	}

	public static string GetModelTranslationKey(string modelName)
	{
		return "FUR_" + modelName.ToUpper() + "_NAME";
	}

	public static GameScene GetGameScene(LivingRoomGame game)
	{
		if (game == LivingRoomGame.DINOFINDER)
		{
			return GameScene.DinoFinderTitle;
		}
		if (game == LivingRoomGame.SUDOKU)
		{
			return GameScene.Sudoku;
		}
		if (game == LivingRoomGame.FROGJUMP)
		{
			return GameScene.FrogJump;
		}
		if (game == LivingRoomGame.MOONRIDE)
		{
			return GameScene.MoonRide;
		}
		if (game == LivingRoomGame.TROUBLECAT)
		{
			return GameScene.TroubleCat;
		}
		// Unlisted games log an error and fall back to the FrogJump scene.
		Debug.LogError("No game scene for LivingRoomGame: " + game);
		return GameScene.FrogJump;
	}

	public static GameScene GetReplayScene(GameScene replayingFrom)
	{
		if (replayingFrom == GameScene.CatchMe) return replayingFrom; // CatchMe is no LivingRoomGame
		// Other scenes go through the game enum to the game's entry scene, so TroubleCatGameOver
		// replays TroubleCat and DinoFinder replays DinoFinderTitle.
		LivingRoomGame livingRoomGame = GetLivingRoomGame(replayingFrom);
		return GetGameScene(livingRoomGame);
	}

	public static bool CanResetForGameShowFrom(GameScene s)
	{
		// The reset is allowed from every game scene, from Signature and from LivingRoom.
		if (NeedPauseMenu(s))
		{
			return true;
		}
		if (s == GameScene.Signature)
		{
			return true;
		}
		if (s == GameScene.LivingRoom)
		{
			return true;
		}
		return false;
	}

	public static bool IsGameScene(GameScene s)
	{
		if (s == GameScene.NONE || s == GameScene.Signature || s == GameScene.Splash || s == GameScene.LivingRoom || s == GameScene.Loading || s == GameScene.Credits)
		{
			return false;
		}
		if (s == GameScene.DinoFinderTitle || s == GameScene.TroubleCatGameOver || s == GameScene.DinoFinder || s == GameScene.FrogJump || s == GameScene.Sudoku || s == GameScene.MoonRide || s == GameScene.TroubleCat || s == GameScene.CatchMe)
		{
			return true;
		}
		// Scenes that are in neither list log an error and are treated as non-game scenes.
		Debug.LogError("Need to add scene status as game scene or not, here for " + s);
		return false;
	}

	public static bool NeedPauseMenu(GameScene s)
	{
		return IsGameScene(s);
	}

	public static GameScene GetSceneFromGoalKey(DBKey key)
	{
		// Takes the token after the first underscore: a key named X_FJ_Y yields "FJ". A key name
		// with no underscore throws IndexOutOfRangeException.
		string prefix = key.ToString().Split('_')[1];
		if (prefix == "ROOM")
		{
			return GameScene.LivingRoom;
		}
		if (prefix == "FJ")
		{
			return GameScene.FrogJump;
		}
		if (prefix == "MR")
		{
			return GameScene.MoonRide;
		}
		if (prefix == "SU")
		{
			return GameScene.Sudoku;
		}
		if (prefix == "DF")
		{
			return GameScene.DinoFinder;
		}
		if (prefix == "TC")
		{
			return GameScene.TroubleCat;
		}
		Debug.LogError("Don't know how to handle the prefix " + prefix + " from key " + key);
		return GameScene.NONE;
	}

	public static LivingRoomGame GetLivingRoomGame(GameScene g, bool debug = true)
	{
		if (g == GameScene.TroubleCat || g == GameScene.TroubleCatGameOver)
		{
			return LivingRoomGame.TROUBLECAT;
		}
		if (g == GameScene.Sudoku)
		{
			return LivingRoomGame.SUDOKU;
		}
		if (g == GameScene.FrogJump)
		{
			return LivingRoomGame.FROGJUMP;
		}
		if (g == GameScene.DinoFinder || g == GameScene.DinoFinderTitle)
		{
			return LivingRoomGame.DINOFINDER;
		}
		if (g == GameScene.MoonRide)
		{
			return LivingRoomGame.MOONRIDE;
		}
		// Known non-game scenes return FROGJUMP. Passing debug false silences only this log;
		// unknown scenes, including CatchMe, always log.
		if (g == GameScene.NONE || g == GameScene.LivingRoom || g == GameScene.Loading || g == GameScene.Signature || g == GameScene.Splash || g == GameScene.Credits)
		{
			if (debug)
			{
				Debug.LogError("LivingRoomUtils: Scene " + g + " was known, but has no prefix.");
			}
			return LivingRoomGame.FROGJUMP;
		}
		Debug.LogError("LivingRoomUtils: Scene " + g + " was unknown! Please add it to the conditional here.");
		return LivingRoomGame.FROGJUMP;
	}

	public static string GetTranslationPrefix(GameScene g)
	{
		if (g == GameScene.TroubleCat || g == GameScene.TroubleCatGameOver)
		{
			return "TC";
		}
		if (g == GameScene.Sudoku)
		{
			return "SU";
		}
		if (g == GameScene.FrogJump)
		{
			return "FJ";
		}
		if (g == GameScene.DinoFinder || g == GameScene.DinoFinderTitle)
		{
			return "DF";
		}
		if (g == GameScene.MoonRide)
		{
			return "MR";
		}
		if (g == GameScene.CatchMe)
		{
			return "CM";
		}
		// Credits is not in this list, so it reaches the unknown-scene branch below.
		if (g == GameScene.NONE || g == GameScene.LivingRoom || g == GameScene.Loading || g == GameScene.Signature || g == GameScene.Splash)
		{
			Debug.LogError("LivingRoomUtils: Scene " + g + " was known, but has no prefix.");
			return "FJ";
		}
		Debug.LogError("LivingRoomUtils: Scene " + g + " was unknown! Please add it to the conditional here.");
		return "FJ";
	}

	public static bool IsRootFurnitureObject(string modelName)
	{
		// True only for the two root model names.
		if (!(modelName == "Root_Floor"))
		{
			return modelName == "Root_BackWall";
		}
		return true;
	}
}
