/*
 * Holds the cat's hit points and its last dodge value. A hide swipe stores the value, and the next
 * human attack hits only if its accuracy is greater, after which the value resets to -1, so any
 * later attack above -1 hits.
 */
using UnityEngine;

namespace TroubleCat {
	[System.Serializable]
public class Cat
{
	[HideInInspector]
	public int _hitPoints;
	public int _power;
	public int _maxHitPoints;
	public float _dodgeStaleTime;
	[HideInInspector]
	public float _storedDodge;

	public void Init(float womanTelegraphTime)
	{
		_hitPoints = _maxHitPoints;

		// A _dodgeStaleTime of zero or less defaults to 60% of the human's telegraph time; for
		// example, 3 s gives 1.8 s.
		if (_dodgeStaleTime <= 0)
		{
			_dodgeStaleTime = womanTelegraphTime * 0.6f;
		}
	}

	public void CompletedDodge(float dodgePower)
	{
		_storedDodge = dodgePower;
	}

	public void KillDodge()
	{
		_storedDodge = -1;
		DBug.print("Killed dodge.");
	}

	public bool ReactToHumanAttack(float accuracyOfAttack, int attackPower)
	{
		string val = "CAT WAS ATTACKED: ";
		bool hit = false;
		val += accuracyOfAttack + "  Dodge: " + _storedDodge;
		
		if (accuracyOfAttack > _storedDodge)
		{
			// You can't stop me!
			val += "Dodge fail! Lose " + attackPower;
			hit = true;
		}
		else
		{
			// Successful dodge.
		}

		KillDodge();

		if (hit)
		{
			_hitPoints -= attackPower;
		}

		return hit;
	}
}
}
