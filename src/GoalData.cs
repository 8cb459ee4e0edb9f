/*
 * Builds the full list of achievement goals in a fixed display order and wires up their completion
 * reward. Each Goal built here loads its saved count from DB, so every call to Get returns fresh
 * objects that hold current progress. All goals end up sharing one completion event whose only
 * listener is GiveCoinToUser. Goals invokes that event after showing a goal's achievement modal,
 * which pays the reward, logs analytics and updates the treasure box.
 */
using System.Collections.Generic;
using UnityEngine.Events;

public static class GoalData
{
	/// <summary>
	/// Coins are added before the wallet balance is read, so the treasure box receives a balance
	/// that already includes this goal's reward.
	/// </summary>
	public static void GiveCoinToUser(Goal g)
	{
		KTAnalytics.instance.OnEarnedCoins(g._rewardValue, g._id);
		KTAnalytics.instance.Event_GoalComplete(g._id);
		Wallet.instance.AddCoins(g._rewardValue);
		TreasureBox.instance.AddCoinFromAchievementModal(Wallet.instance._coinsInWallet, g);
	}

	/// <summary>
	/// They are returned in order of DBKey ENUM first because that's how you want to display them on the Checklist modal.
	/// </summary>
	public static List<Goal> Get()
	{
		List<Goal> goals = new List<Goal>();
		// One event instance is shared by every goal, so a listener added to it later fires for
		// all of them.
		GoalEvent done = new GoalEvent();
		done.AddListener(GiveCoinToUser);

		// TEST.
		goals.Add(new Goal(DBKey.GOAL_TEST));

		// FISH.
		goals.Add(new Goal(DBKey.GOAL_FJ_FIRST_LEVEL_FINISH));
		// With only an id, a goal needs one count and pays one coin.
		goals.Add(new Goal(DBKey.GOAL_FJ_LAST_LEVEL_FINISH));
		// A second argument sets only the required count; the reward stays at one coin, so
		// reaching 20 points still pays 1.
		goals.Add(new Goal(DBKey.GOAL_FJ_20_POINTS, 20));
		goals.Add(new Goal(DBKey.GOAL_FJ_50_POINTS, 50));
		goals.Add(new Goal(DBKey.GOAL_FJ_NEW_HOUSE));
		goals.Add(new Goal(DBKey.GOAL_FJ_CROC_BOSS));
		goals.Add(new Goal(DBKey.GOAL_FJ_EAT_3_BUGS, 3));
		goals.Add(new Goal(DBKey.GOAL_FJ_SAW_DANCE));
		goals.Add(new Goal(DBKey.GOAL_FJ_HOP_100_TIMES, 100));
		goals.Add(new Goal(DBKey.GOAL_FJ_HOP_200_TIMES, 200));
		goals.Add(new Goal(DBKey.GOAL_FJ_SWIM_20_TIMES, 20));
		goals.Add(new Goal(DBKey.GOAL_FJ_MULT_3_JUMP, 3));

		// BKD.
		goals.Add(new Goal(DBKey.GOAL_MR_FINISH_TUTORIAL));
		goals.Add(new Goal(DBKey.GOAL_MR_WATCH_COMIC_2X, 2));
		goals.Add(new Goal(DBKey.GOAL_MR_DIE_5_TIMES_1_GAME));
		goals.Add(new Goal(DBKey.GOAL_MR_ALMOST_DIED));
		goals.Add(new Goal(DBKey.GOAL_MR_DANGER_FOR_3_SECONDS));
		goals.Add(new Goal(DBKey.GOAL_MR_GOT_50));
		goals.Add(new Goal(DBKey.GOAL_MR_GOT_100));
		goals.Add(new Goal(DBKey.GOAL_MR_GOT_150));
		goals.Add(new Goal(DBKey.GOAL_MR_GOT_200));
		goals.Add(new Goal(DBKey.GOAL_MR_GOT_1000_TOTAL, 1000));
		goals.Add(new Goal(DBKey.GOAL_MR_SURPRISE_5_BIRDS, 5));
		goals.Add(new Goal(DBKey.GOAL_MR_FINISHED_FANTASY));

		// TC.
		goals.Add(new Goal(DBKey.GOAL_TC_EASY_START));
		goals.Add(new Goal(DBKey.GOAL_TC_EASY_FINISH));
		goals.Add(new Goal(DBKey.GOAL_TC_HARD_START));
		goals.Add(new Goal(DBKey.GOAL_TC_HARD_FINISH));
		goals.Add(new Goal(DBKey.GOAL_TC_FINISH_LEVEL_ONE_HEART));
		goals.Add(new Goal(DBKey.GOAL_TC_WIN_FIRST_ROUND));
		goals.Add(new Goal(DBKey.GOAL_TC_ONLY_SUPER_HITS));
		goals.Add(new Goal(DBKey.GOAL_TC_NOT_HIT_IN_LEVEL));
		goals.Add(new Goal(DBKey.GOAL_TC_600_POINTS));
		goals.Add(new Goal(DBKey.GOAL_TC_PLAY_THREE_TIMES, 3));
		goals.Add(new Goal(DBKey.GOAL_TC_DESTROYED_10_ITEMS, 10));

		// SU.
		goals.Add(new Goal(DBKey.GOAL_SU_FINISHED_TUTORIAL));
		goals.Add(new Goal(DBKey.GOAL_SU_FINISHED_PUZZLE_6_SECONDS_TOTAL));
		goals.Add(new Goal(DBKey.GOAL_SU_FINISHED_PUZZLE_2_SECONDS_LEFT));
		goals.Add(new Goal(DBKey.GOAL_SU_NO_MISPLACEMENTS));
		goals.Add(new Goal(DBKey.GOAL_SU_FINISHED_1_PUZZLE));
		goals.Add(new Goal(DBKey.GOAL_SU_FINISHED_5_PUZZLES));
		goals.Add(new Goal(DBKey.GOAL_SU_FINISHED_10_PUZZLES));
		goals.Add(new Goal(DBKey.GOAL_SU_FINISHED_15_PUZZLES));
		goals.Add(new Goal(DBKey.GOAL_SU_3_STARTUPS, 3));
		goals.Add(new Goal(DBKey.GOAL_SU_FINISHED_FAILED_PUZZLE));
		goals.Add(new Goal(DBKey.GOAL_SU_GOT_OVER_60_SECONDS));

		// DF.
		goals.Add(new Goal(DBKey.GOAL_DF_BEAT_LEVEL_1));
		goals.Add(new Goal(DBKey.GOAL_DF_BEAT_LEVEL_5));
		goals.Add(new Goal(DBKey.GOAL_DF_BEAT_LEVEL_15));
		goals.Add(new Goal(DBKey.GOAL_DF_BEAT_LEVEL_25));
		goals.Add(new Goal(DBKey.GOAL_DF_BEAT_LEVEL_40));
		goals.Add(new Goal(DBKey.GOAL_DF_WON_TRICKY_LEVEL_LAST_SECOND));
		goals.Add(new Goal(DBKey.GOAL_DF_WON_TRICKY_LEVEL_EASILY));
		goals.Add(new Goal(DBKey.GOAL_DF_BEE_HIT));
		goals.Add(new Goal(DBKey.GOAL_DF_GET_EVERY_HAT));
		goals.Add(new Goal(DBKey.GOAL_DF_HIT_TWO_WRONG_STILL_WON));
		goals.Add(new Goal(DBKey.GOAL_DF_PLAYED_5_TIMES, 5));

		// ROOM.
		goals.Add(new Goal(DBKey.GOAL_ROOM_SIGNATURE_CREATE));
		goals.Add(new Goal(DBKey.GOAL_ROOM_SIGNATURE_CREATE_3X, 3));
		goals.Add(new Goal(DBKey.GOAL_ROOM_PLACE_1_FURNITURE));
		goals.Add(new Goal(DBKey.GOAL_ROOM_PLACE_3_FURNITURE, 3));
		goals.Add(new Goal(DBKey.GOAL_ROOM_BUY_2_FURNITURE, 2));
		goals.Add(new Goal(DBKey.GOAL_ROOM_ENTER_SHOP));
		goals.Add(new Goal(DBKey.GOAL_ROOM_MINIGAME_MAX_POWER));
		goals.Add(new Goal(DBKey.GOAL_ROOM_PLAY_10_GAMES, 10));
		goals.Add(new Goal(DBKey.GOAL_ROOM_INSPECT_3_ITEMS, 3));
		goals.Add(new Goal(DBKey.GOAL_ROOM_CHANGE_LANGUAGE_3X, 3));
		goals.Add(new Goal(DBKey.GOAL_ROOM_TAPPED_COUCH_COIN));
		goals.Add(new Goal(DBKey.GOAL_ROOM_LOOKED_OUTSIDE_30_SECS));
		goals.Add(new Goal(DBKey.GOAL_ROOM_SETTINGS_VIEW));
		
		// ROOM DEMOS.
		goals.Add(new Goal(DBKey.GOAL_ROOM_DEMOS_COMPLETED_1, 1, 21));
		// The third argument is the reward: these demo goals need 2, 3 and 4 completions and pay
		// 11, 7 and 1 coins, while the first demo goal pays 21.
		goals.Add(new Goal(DBKey.GOAL_ROOM_DEMOS_COMPLETED_2, 2, 11));
		goals.Add(new Goal(DBKey.GOAL_ROOM_DEMOS_COMPLETED_3, 3, 7));
		// A reward of 1 matches the default, but it is passed explicitly because requiredCount
		// must come before it.
		goals.Add(new Goal(DBKey.GOAL_ROOM_DEMOS_COMPLETED_4, 4, 1));
		
		// ROOM MINIGAME PERFECT.
		goals.Add(new Goal(DBKey.GOAL_ROOM_ACED_BLOW_MIC_MINIGAME));
		goals.Add(new Goal(DBKey.GOAL_ROOM_ACED_ANGLE_MINIGAME));
		goals.Add(new Goal(DBKey.GOAL_ROOM_ACED_POSITION_MINIGAME));
        
		// All goals need their OnComplete event set before we start.
		foreach(Goal g in goals)
			g._onComplete = done;

		// Goals keys these by id and keeps only the first of any duplicate id, so the order here
		// also decides which entry wins.
		return goals;
	}
}
