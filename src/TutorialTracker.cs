/*
 * Tracks which app tutorial steps remain, storing each completed step as a boolean pref keyed by
 * the step name. In the living room, GetNextStep returns the first consumable step from the room
 * list; in game scenes it uses the game list; elsewhere it returns NONE. A step is consumable
 * unless tutorials are globally skipped, the step is in _forcedCompleted, or its pref is set. Init
 * replaces _forcedCompleted with an empty list unless _useForcedCompleted is set.
 */
using System.Collections.Generic;

public class TutorialTracker : SingletonMonoBehavior<TutorialTracker>
{
	private List<AppTutorialStep> _gameSteps = new List<AppTutorialStep>
	{
		AppTutorialStep.TOUCH_PAUSE_MENU
	};

	private List<AppTutorialStep> _roomSteps = new List<AppTutorialStep>
	{
		AppTutorialStep.ROOM_SETUP,
		AppTutorialStep.GO_GAMES_1,
		AppTutorialStep.GO_GAMES_2,
		AppTutorialStep.GO_SHOP,
		AppTutorialStep.SETTINGS_MENU,
		AppTutorialStep.CHANGE_CATEGORY,
		AppTutorialStep.FURNITURE_BOX,
		AppTutorialStep.PLACE_FURNITURE,
		AppTutorialStep.TOUCH_PAUSE_MENU
	};

	/// <summary>
	/// Steps SkipStep accepts. Steps missing here, such as TOUCH_PAUSE_MENU, are only printed and
	/// ignored.
	/// </summary>
	private List<AppTutorialStep> _skippableSteps = new List<AppTutorialStep>
	{
		AppTutorialStep.NONE,
		AppTutorialStep.ROOM_SETUP,
		AppTutorialStep.GO_GAMES_1,
		AppTutorialStep.TOUCH_GAME_1,
		AppTutorialStep.GO_GAMES_2,
		AppTutorialStep.TOUCH_GAME_2,
		AppTutorialStep.GO_SHOP,
		AppTutorialStep.SHOP_SWIPE,
		AppTutorialStep.CLOSER_LOOK,
		AppTutorialStep.HIT_BACK_BUTTON,
		AppTutorialStep.BUY_GAME,
		AppTutorialStep.CHANGE_CATEGORY,
		AppTutorialStep.SETTINGS_MENU,
		AppTutorialStep.FURNITURE_BOX,
		AppTutorialStep.PLACE_FURNITURE,
		AppTutorialStep.GOALS_BUTTON
	};

	public List<AppTutorialStep> _forcedCompleted;

	public bool _useForcedCompleted;

	public bool _forceTeachPause;

	public List<AppTutorialStep> _skippedViewer;

	public bool CanSkip(AppTutorialStep inQuestion)
	{
		return _skippableSteps.Contains(inQuestion);
	}

	/// <summary>
	/// Compares the enums' integer values. It walks _roomSteps in order and completes only the
	/// first step whose value is at or below the skipped step's value and that is still consumable.
	/// So if ROOM_SETUP is pending and its value is not above the skipped one, ROOM_SETUP is
	/// completed rather than the skipped step.
	/// </summary>
	public void SkipStep(AppTutorialStep skipped)
	{
		if (!CanSkip(skipped))
		{
			UnityEngine.MonoBehaviour.print("Step: " + skipped + " was unskippable.");
			return;
		}
		int skippedValue = (int)skipped;
		UnityEngine.MonoBehaviour.print("SKIPPING: " + skippedValue);
		for (int i = 0; i < _roomSteps.Count; i++)
		{
			int stepValue = (int)_roomSteps[i];
			if (skippedValue >= stepValue && CanConsume(_roomSteps[i]))
			{
				UnityEngine.MonoBehaviour.print("Skipping step: " + _roomSteps[i]);
				CompletedStep(_roomSteps[i]);
				// Exactly one room step is completed per call.
				return;
			}
		}
		UnityEngine.MonoBehaviour.print("Could not find a base step to skip!");
	}

	public void Init()
	{
		if (!_useForcedCompleted)
		{
			_forcedCompleted = new List<AppTutorialStep>();
		}
		_skippedViewer = new List<AppTutorialStep>();
	}

	public AppTutorialStep GetNextStep(SceneChangeParams scp)
	{
		return GetNextStep(scp._newScene);
	}

	public AppTutorialStep GetNextStep(GameScene scene)
	{
		AppTutorialStep result = AppTutorialStep.NONE;
		if (scene == GameScene.LivingRoom)
		{
			result = GetFirstIncomplete(_roomSteps);
		}
		else if (LivingRoomUtils.IsGameScene(scene))
		{
			result = GetFirstIncomplete(_gameSteps);
		}
		Log("First incomplete step was: " + result);
		return result;
	}

	private void Log(object msg)
	{
		if (SingletonMonoBehavior<App>.instance._debugAppTutorials)
		{
			UnityEngine.MonoBehaviour.print("TUT: " + msg);
		}
	}

	public void CompletedStep(AppTutorialStep step)
	{
		string key = GetKey(step);
		Log("Completed step: " + step);
		SingletonMonoBehavior<KTAnalytics>.instance.Event("tutorial", step.ToString());
		// Sends an analytics event under "tutorial" with the step name, then sets the pref to
		// true.
		DB.SetPref(key, true);
	}

	private AppTutorialStep GetFirstIncomplete(List<AppTutorialStep> keySteps)
	{
		for (int i = 0; i < keySteps.Count; i++)
		{
			if (CanConsume(keySteps[i]))
			{
				return keySteps[i];
			}
		}
		return AppTutorialStep.NONE;
	}

	private string GetKey(AppTutorialStep step)
	{
		// The group prefix is followed by the step name, e.g. TUTORIAL_STEP_GROUP_GO_SHOP.
		return DBKey.TUTORIAL_STEP_GROUP_.ToString() + step;
	}

	public bool CanConsume(AppTutorialStep step)
	{
		// With _skipTutorials set, no step is consumable: GetNextStep returns NONE and SkipStep
		// completes nothing.
		if (SingletonMonoBehavior<App>.instance._skipTutorials)
		{
			return false;
		}
		for (int i = 0; i < _forcedCompleted.Count; i++)
		{
			if (_forcedCompleted[i] == step)
			{
				return false;
			}
		}
		return !DB.GetPref(GetKey(step), defaultValue: false);
	}
}
