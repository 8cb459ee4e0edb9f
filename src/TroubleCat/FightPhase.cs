/*
 * A named, timed phase: Tick adds time unless the phase is paused, and GetPercentFinished divides
 * counted time by length, so 1.5 s of a 3 s phase gives 0.5. The result is not clamped above 1.
 */
using UnityEngine;

namespace TroubleCat {
	[System.Serializable]
public class  FightPhase
{
	public float _countedTime;
	public float _length;
	public string _name;
	bool _isPaused;
	float _pauseStartTime;

	public FightPhase(string name, float length)
	{
		_countedTime = 0;
		_length = length;
		_name = name;
	}

	public void Tick(float delta)
	{
		if (_isPaused) return;

		_countedTime += delta;
	}

	public float GetPercentFinished()
	{
		return _countedTime / _length;
	}

	public void Pause()
	{
		_isPaused = true;
	}

	public void Resume()
	{
		_isPaused = false;
	}
}
}
