using System.Collections.Generic;
using System.Linq;
using MEC;
using UnityEngine;

/// <summary>
/// Goals:
///
/// Goals are achievements that you can set for the user to get - by doing things in given rooms, or simply by being logged in, etc.
/// The achievement is handled by a global singleton that scripts can write data to, and sometimes they can check data from.
/// when achievements are completed, a modal appears and the user is paid a given amount of coins.
///
/// See: Goal.cs.
/// 
/// Handler script: Goals.cs.
/// </summary>
public class Goals : SingletonMonoBehavior<Goals>
{
	/// <summary>
	/// Shared tag for every queue coroutine, so Stop can kill them together.
	/// </summary>
	string _routineTag;
	ModalCallback _cb;
	Goal _currentGoalDisplaying;

	public List<Goal> _achievementQueue; // Goals that need modals displayed for completion will go here.
	public bool _debug = false;
	public Dictionary<DBKey, Goal> _goalDict;
	/// <summary>
	/// While true, Consume appends to the running queue instead of starting a second routine.
	/// </summary>
	bool _isInModalQueueRoutine = false;

	void Log(object msg)
	{
		if (!_debug)
			return;
		
		MonoBehaviour.print("GOALS: " + msg.ToString());
	}

	/// <summary>
	/// parms[0] is the debug flag and parms[1] the SetupTask. The task is reported only after the
	/// dictionary is filled.
	/// </summary>
	public void Init(List<object> parms)
	{
		_routineTag = StringUtils.MakeTag("achrou");

		_debug = (bool) parms[0];

		_goalDict = new Dictionary<DBKey, Goal>();

		_achievementQueue = new List<Goal>();

		_cb = new ModalCallback();
		_cb.AddListener(ModalCallback);
		
		// First we need to gather goals that actually exist.
		List<Goal> goals = GoalData.Get(); // returns them sorted by ENUM to help for modal view.
		int currentlyComplete = 0;
		for (int i = 0; i < goals.Count; i++)
		{
			Goal current = goals[i];
			
			// Counted before the duplicate check, so the logged totals include duplicates.
			if (current.IsComplete())
				currentlyComplete++;
			
			// The first goal with an id wins. Later duplicates get no _onInit and are not
			// reachable through FindGoal.
			if (_goalDict.ContainsKey(current._id))
			{
				Debug.LogError("Added duplicate goal for key " + current._id);
				continue;
			}

			// Fires before the goal is added, so a listener calling FindGoal on its own id would
			// throw.
			current._onInit.Invoke(current);
			_goalDict.Add(current._id, current);
		}
		Log($"Initted with {currentlyComplete} of {goals.Count} goals complete.");
		
		// Task over.	
		SetupTask t = (SetupTask) parms[1];
		App.instance.TaskComplete(t);
	}

	public void Test()
	{
		string buff = string.Empty;
		// Every key whose name contains "GOAL_" is expected to have an entry in GoalData.Get.
		List<DBKey> allGoalKeys = EnumUtils.GetValues<DBKey>().Where(x => x.ToString().Contains("GOAL_")).ToList();
		List<Goal> allGoals = GoalData.Get();
		bool hadProblem = false;
		buff += "GOAL DB KEYS WITH NO TRANSLATION (DESC): ";
		for(int i = 0 ; i < allGoals.Count; ++i)
		{
			// We assume each goal has a description and a hint.
			string desc = allGoals[i]._id.ToString() + "_DESC";
			// Only the _DESC key is looked up here.
			if (!Translation.instance.Has(desc))
			{
				hadProblem = true;
				buff += allGoals[i]._id + ", ";
			}

			// Check if this DB key is in our goals - it should be, or it is an unused DB key and that sucks.
			allGoalKeys.Remove(allGoals[i]._id);
		}

		// Any left in the db keys that were NOT found in the goal translation, were not added to DB GoalData.
		if (allGoalKeys.Count > 0)
		{
			hadProblem = true;
			buff += "\n\nGOAL DB KEYS WITH NO GOALDATA: ";
			for(int i = 0 ; i < allGoalKeys.Count; ++i)
			{
				buff += allGoalKeys[i] + ", ";
			}
		}

		if (hadProblem)
			Debug.LogError(buff);
		else
			Debug.Log("GOALS: Test passed!");
	}

	void ModalCallback(AppModal.Response response, AppModal modal)
	{
		Log(response + " from " + _currentGoalDisplaying.ToString());
	}

	public bool IsShowingAchievement()
	{
		// Stays true for the whole queue routine, including the half-second waits between modals.
		return ModalManager.instance.FindActiveModal(ModalType.ACHIEVEMENT) != null || TreasureBox.instance._isAnimating || _isInModalQueueRoutine;
	}

	public void Stop()
	{
		// Pending goals are dropped. They are already complete in the DB, so Consume will not
		// queue them again and their _onComplete never runs.
		_achievementQueue = new List<Goal>();
		_isInModalQueueRoutine = false;
		_currentGoalDisplaying = null;
		Routines.Kill(_routineTag);
	}

	IEnumerator<float> ModalQueueRoutine(Goal g)
	{
		// Add goal to queue either way.
		// Goal was already incremented and added to DB by "Consume" before we get here.
		_achievementQueue.Add(g);
		Log("Started modal queue because added: " + g.ToString() + ". In total, have: " + _achievementQueue.Count);

		_isInModalQueueRoutine = true;
		
		// Go until no more goals need modals.
		while (_achievementQueue.Count > 0)
		{
			// Wait for a modal to be dead before we show another one.
			bool canProceed = false;
			while (!canProceed)
			{
				// Polls twice a second, so the first modal appears at least 0.5 s after
				// completion.
				yield return Timing.WaitForSeconds(0.5f);
				
				// We can proceed when there are no more achievement modals and we are not changing scenes.
				AppModal curr = ModalManager.instance.FindActiveModal(ModalType.ACHIEVEMENT);
				if (curr == null && !App.instance._isChangingScenes)
				{
					canProceed = true;
				}
			}
			
			// The reward listener runs one second after the modal is shown. If Stop kills the
			// routine in that second, no reward is paid.
			_currentGoalDisplaying = _achievementQueue[0];

			ModalManager.instance.ShowModal(ModalType.ACHIEVEMENT, _cb, new Dictionary<string, object>() {{"goal", _achievementQueue[0]}});
			_achievementQueue.RemoveAt(0);
			
			// Wait a second.
			yield return Timing.WaitForSeconds(1f);
			
			// Invoke the on complete function of the Goal that was just completed.
			_currentGoalDisplaying._onComplete.Invoke(_currentGoalDisplaying);
		}
		
		_isInModalQueueRoutine = false;
		yield return float.NegativeInfinity;
		Log("Finished modal queue.");
	}

	public Goal FindGoal(DBKey key)
	{
		// Throws KeyNotFoundException for unregistered keys, including before Init.
		return _goalDict[key];
	}

	public bool CanConsume(DBKey key)
	{
		Goal g = FindGoal(key);
		// Does not check the _noGoals or demo flags that Consume honours.
		return g._currentCount < g._requiredCount;
	}

	/// <summary>
	/// Returns true only when this call completed the goal. Progress is saved before any modal is
	/// queued. Example: required 3, count 1, toAdd 5 gives 6, complete.
	/// </summary>
	public bool Consume(DBKey key, int toAdd = 1)
	{
		// Disabled?
		if (App.instance._noGoals)
			return false;
		
		// In demo?
		if (App.instance._isInDemo)
			return false;
		
		Goal g = FindGoal(key);

		// Is goal already complete?
		bool wasComplete = g.IsComplete();
		if (wasComplete)
		{
			Log("Goal already complete: " + g.ToString());
			return false;
		}
		
		// Add count counter to the goal.
		g.AddToCount(toAdd);

		// Check if the goal is still complete after doing that. May still not be complete if it is multi-count.
		bool isComplete = g.IsComplete();
		Log("Added to goal. Now: " + g.ToString());
		
		// If this goal tripped the total counter to equal the required count...
		if (isComplete && !wasComplete)
		{
			// A running queue takes the goal in turn; restarting it would drop the goal on screen.
			if (_isInModalQueueRoutine) _achievementQueue.Add(g);
			else Timing.RunCoroutine(ModalQueueRoutine(g), _routineTag);
			return true;
		}
		else if (toAdd > 0 && !isComplete) // Otherwise - this goal's progress has changed so fire off event (but not if its already complete).
		{
			// Only positive progress that leaves the goal incomplete fires _onUpdate. Zero or
			// negative toAdd fires nothing.
			g._onUpdate.Invoke(g);
		}

		return false;
	}
}
