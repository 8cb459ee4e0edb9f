/*
 * One scheduled human attack with its delay, order index, power and required accuracy. GetDelay
 * takes off the turn-around and reaction times, e.g. 2.5 - 0.5 - 1 = 1 s, and goes negative for
 * delays under 1.5 s.
 */
using UnityEngine;

namespace TroubleCat {
	public class HumanAttack
{
	public float _delay;
	public int _ndx;
	public int _power;
	public float _accuracy;

	public float _turnAroundTime = 0.5f;
	public float _reactionTime = 1;

	public HumanAttack(float delay, int ndx, int power, float accuracy)
	{
		_delay = delay;
		_ndx = ndx;
		_power = power;
		_accuracy = accuracy;
	}

	public float GetDelay()
	{
		return _delay - _turnAroundTime - _reactionTime;
	}

	public float GetTurnAroundTime()
	{
		return _turnAroundTime;
	}

	public float GetReactionTime()
	{
		return _reactionTime;
	}
}
}
