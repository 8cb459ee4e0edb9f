/*
 * The object the cat attacks. A swipe whose power exceeds _dodgePercent deals the cat's damage,
 * doubled on a full hit, and sets _wasJustHit; weaker swipes clear that flag.
 */
using UnityEngine;

namespace TroubleCat {
	[System.Serializable]
public class LevelTarget
{
	[HideInInspector]
	public int _hitPoints;

	public int _maxHitPoints;

	public float _dodgePercent;
	public bool _wasJustHit;

	public void Init()
	{
		_hitPoints = _maxHitPoints;
	}

	public bool ReactToSwipe(float percentPower, int damage, bool isFullHit)
	{
		if (percentPower > _dodgePercent)
		{
			int realDamage = damage;
			if (isFullHit) realDamage *= 2;

			_hitPoints -= realDamage;

			_wasJustHit = true;
			return true;
		}
		else
		{
			_wasJustHit = false;
		}

		return false;
	}
}
}
