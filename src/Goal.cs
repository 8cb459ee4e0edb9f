using System;
using UnityEngine;
using UnityEngine.Events;

[Serializable]
public class Goal
{
    public DBKey _id; // unique ID that will be saved to DB.
    public UnityEvent<Goal> _onComplete; // what happens when the achievement is completed?
    public UnityEvent<Goal> _onInit; // on init - for achievements like # games played on startup, etc.
    public UnityEvent<Goal> _onUpdate; // do something whenever achievement is updated (goals event).
    public int _requiredCount;
    public int _currentCount;
    public int _rewardValue; // # coins rewarded to user.
    public string _descriptionKey; // right now not used.
    public string _hintKey; // hint key.

    public Goal(DBKey id, int requiredCount = 1, int rewardValue = 1)
    {
        Init(id, requiredCount, rewardValue);
    }

    /// <summary>
    /// Optional events fall back to fresh GoalEvent instances, so invoking any of them never needs
    /// a null check. Text keys are built from the id, e.g. GOAL_TEST gives "GOAL_TEST_DESC" and
    /// "GOAL_TEST_HINT".
    /// </summary>
    void Init(DBKey id, int requiredCount, int rewardValue, GoalEvent onComplete = null, GoalEvent onInit = null, GoalEvent onUpdate = null)
    {
        _id = id;
        _rewardValue = rewardValue;
        _requiredCount = requiredCount;
        _onComplete = onComplete != null ? onComplete : new GoalEvent();
        _onUpdate = onUpdate != null ? onUpdate : new GoalEvent();
        _onInit = onInit != null ? onInit : new GoalEvent();
        _descriptionKey = _id.ToString() + "_DESC";
        _hintKey = _id.ToString() + "_HINT";

        // Progress is read back from the stored pref (0 if absent), so counts survive restarts.
        _currentCount = DB.GetPref(_id, 0);
    }

    public void Reset()
    {
        _currentCount = 0;
        DB.Clear(_id);
    }

    public bool IsComplete()
    {
        // ">=" keeps overshoot complete; a required count of 0 or less makes a fresh goal
        // complete.
        return _currentCount >= _requiredCount; 
    }

    public void AddToCount(int toAdd)
    {   
        // The count is not clamped. It can pass the required count, and a negative value lowers
        // it. It is saved on every call.
        _currentCount += toAdd;
        DB.SetPref(_id, _currentCount);
    }

	/// <inheritdoc />
	public override string ToString()
	{
		return String.Format("{0} - {1} ({2}/{3})", _id, Translation.instance.Get(_hintKey), _requiredCount, _currentCount);
	}
}
