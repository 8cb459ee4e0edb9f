/*
 * Wraps one named setup step around an action that takes a parameter list. OnBegin stamps the
 * start time, appends the task to that list and invokes the action, which finds the task as the
 * list's last element. OnComplete records the elapsed time and marks the task complete.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

public class SetupTask
{
    public string _name;
    public UnityAction<List<object>> _action;
    public List<object> _actionParams;
    public float _startTime;
    public float _duration;
    public bool _complete;

    public SetupTask(UnityAction<List<object>> action, List<object> actionParams, string name)
    {
        _action = action;
        _name = name;
        _actionParams = actionParams;
    }

    public void Error(string msg)
    {
        Debug.LogError("ERROR WITH TASK: " + _name + ": " + msg);
    }

    public float OnComplete()
    {
        _duration = TimeUtils.GetDuration(_startTime);
        _complete = true;

        return _duration;
    }

    public void OnBegin()
    {
        _startTime = Time.realtimeSinceStartup;
        //We add ourselves to the end of the list...
        _actionParams.Add(this);
        _action(_actionParams);
    }
}
