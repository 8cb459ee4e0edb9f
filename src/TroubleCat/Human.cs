/*
 * The human opponent's settings, plus a generator for the attack schedule of a hide phase.
 */
using System.Collections.Generic;
using UnityEngine;

namespace TroubleCat {
	[System.Serializable]
public class Human
{
	public Weighted _randomNumberOfAttacks;

	public int power = 1;
	public float _telegraphTime = 3;
	public float _dodgeRequired;

	public Human() {}

	/// <summary>
	/// Parses the rolled weighted key as the attack count. The first attack gets a 1 s delay and
	/// later ones 1.5 s, and any that would start after the time runs out are dropped; then random
	/// leftover time is added to each delay. Example: a hide time of 2 with 3 attacks fits 1 and
	/// 1.5, leaving -0.5, so the third is dropped.
	/// </summary>
	public HumanAttack[] GetRandomHumanAttacks(float hideTime)
	{
		int attacks = int.Parse(_randomNumberOfAttacks.Roll().Key);

		float timeLeft = hideTime;
		float rest = 1.5f;
		List<float> delays = new List<float>();
		int noGo = 0;

		for (int i = 0; i < attacks; i++)
		{
			if (timeLeft <= 0)
			{
				noGo++;
				Debug.LogWarning("Attack: " + i + " would not fit! Not adding.");
				continue;
			}

			float thisDelay = (i == 0 ? 1 : rest);
			delays.Add(thisDelay);
			timeLeft -= thisDelay;
		}

		HumanAttack[] attackList = new HumanAttack[delays.Count];
		for (int j = 0; j < attackList.Length; j++)
		{
			float remainder = UnityEngine.Random.Range(0, timeLeft);
			timeLeft -= remainder;

			float movedDelay = delays[j] + remainder;
			attackList[j] = new HumanAttack(movedDelay, j, power, _dodgeRequired);
		}

		return attackList;
	}

	public void Init()
	{

	}
}
}
