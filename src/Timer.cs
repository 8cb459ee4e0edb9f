using UnityEngine;

/// <summary>
/// A named stopwatch on game time (Time.time) that can be paused and resumed.
/// </summary>
public class Timer
{
    string _name;
    float _startTime;
    float _pausedAt;
    bool _paused;

    public Timer(string name)
    {
        _name = name;
        Reset();
    }

    /// <summary>
    /// Seconds run since the start or the last Reset, not counting paused time.
    /// </summary>
    public float GetSeconds()
    {
        return (_paused ? _pausedAt : Time.time) - _startTime;
    }

    /// <summary>
    /// Starts again from 0. A paused timer stays paused at 0.
    /// </summary>
    public void Reset()
    {
        _startTime = Time.time;
        _pausedAt = _startTime;
    }

    public void Pause()
    {
        if (_paused) return;
        _pausedAt = Time.time;
        _paused = true;
    }

    public void Resume()
    {
        if (!_paused) return;
        // Moves the start on by the paused time, so it is not counted.
        _startTime += Time.time - _pausedAt;
        _paused = false;
    }

    public override string ToString()
    {
        return "Timer " + _name + ": " + GetSeconds().ToString("0.00") + "s" + (_paused ? " (paused)" : "");
    }
}
