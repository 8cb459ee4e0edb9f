/*
 * Bundles one level's cat, human and target with its timing and scoring settings. Init resets all
 * three and records the start time. ReactToSwipe sends attack swipes to the target and hide swipes
 * to the cat, and GetTimeScore turns unused time into points.
 */
using UnityEngine;

namespace TroubleCat {
	[System.Serializable]
public class CatBattleLevel {
	public string _name;
	public Cat _cat;
	public Human _human;
	public LevelTarget _target;

	[HideInInspector]
	public int _levelNdx;

	[HideInInspector]
	public SwipeReason _prevSwipeReason;

	public float _attackTime = 2;
	public float _hideTime = 2;
	public float _percentAccuracyForFullHit = 0.9f;

	public AnimationCurve[] _xCurves;
	public AnimationCurve[] _yCurves;

	[HideInInspector]
	public bool _isBossLevel;

	[HideInInspector]
	public float _baseLevelTime = 35;
	[HideInInspector]
	float _timeNeededPerHit = 7;

	[HideInInspector]
	public float _levelStartTime;

	[HideInInspector]
	public int _scoreBonusPerLevel = 10;

	[HideInInspector]
	public Sprite _targetItemBigSprite;
	public Sprite _targetItemSmallSprite;

	[HideInInspector]
	public Transform _backgroundTransform;

	public override string ToString()
	{
		string spriteName = "unknown";
		if (_targetItemSmallSprite != null)
		{
			spriteName = _targetItemSmallSprite.name;
		}

		return string.Format("Level {0}: Item={1}", _levelNdx, spriteName);
	}

	public void Init(bool isHard = false)
	{
		if (isHard)
		{
			// Hard mode doubles both the score bonus and the time allowed per hit; each further
			// Init call with isHard doubles them again.
			_scoreBonusPerLevel *= 2;
			_timeNeededPerHit *= 2;
		}

		_levelStartTime = Time.realtimeSinceStartup;
		_cat.Init(_human._telegraphTime);
		_human.Init();
		_target.Init();
	}

	public int GetTimeScore(int levelNdx)
	{
		int score = 0;

		// Uses float division. Example: target max 10 and cat power 2 give 5 attacks, so 5*7+35 =
		// 70 s are allowed. Finishing in 50 s at levelNdx 3 scores 3*10 + 20 = 50; after 70 s only
		// the level bonus is left.
		float totalNumAttacks = _target._maxHitPoints / (float)_cat._power;
		float totalTime = totalNumAttacks * _timeNeededPerHit + _baseLevelTime;
		float timeElapsed = Time.realtimeSinceStartup - _levelStartTime;

		score = levelNdx * _scoreBonusPerLevel;
		if (timeElapsed < totalTime)
		{
			score += ((int)(totalTime - timeElapsed));
		}

		return Mathf.FloorToInt(score);
	}

	public float GetTelegraphTime()
	{
		return _human._telegraphTime;
	}

	public HumanAttack[] GetRandomHumanAttacks()
	{
		return _human.GetRandomHumanAttacks(_hideTime);
	}

	public void ReceiveCatDodge(float dodgeAccuracy)
	{
		_cat.CompletedDodge(dodgeAccuracy);
	}

	public bool ReactToSwipe(SwipeReason r, float percentPower, bool isFullHit = false)
	{
		// The reason is recorded first; any reason other than attack or hide returns false.
		_prevSwipeReason = r;

		if (r == SwipeReason.ATTACK)
		{
			return _target.ReactToSwipe(percentPower, _cat._power, isFullHit);
		}
		else if (r == SwipeReason.HIDE)
		{
			return _cat.ReactToHumanAttack(percentPower, _human.power);
		}

		return false;
	}
}
}
