/*
 * Builds a fixed number of egg slots under the object named CartonGrid, then reveals the first N
 * with a tint. Init must run before EggsShown, and N must not exceed maxEggs.
 */
using UnityEngine.UI;
using UnityEngine;

public class CartonCounter : SingletonKTBehavior<CartonCounter>
{
	public GameObject _eggPrefab;

	CartonEgg[] _eggs;

	RectTransform _gridRT;

	public void Init(int maxEggs)
	{
		_gridRT = GameObject.Find("CartonGrid").GetComponent<RectTransform>();
		_eggs = new CartonEgg[maxEggs];

		for (int i = 0; i < _eggs.Length; i++)
		{
			CartonEgg c = Instantiate(_eggPrefab, _gridRT).GetComponent<CartonEgg>();
			c.Init();
			_eggs[i] = c;
		}
	}

	public void EggsShown(int howManyShowing, Color tint)
	{
		for (int i = 0; i < howManyShowing; i++)
		{
			_eggs[i].Show(tint);
		}
	}
}
