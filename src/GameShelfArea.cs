using System.Collections.Generic;
using UnityEngine;

public class GameShelfArea : KTBehavior
{
	public GameObject _shelfPrefab;

	public List<GameShelf> _madeShelves;

	/// <summary>
	/// Lays out up to slotsToMake shelves in rows of w, left to right then downward, spaced by the
	/// prefab's combined bounds plus a 0.01 gap.
	/// </summary>
	public List<GameShelf> Init(int w, int h, int slotsToMake)
	{
		_madeShelves = new List<GameShelf>();
		MeshRenderer[] componentsInChildren = _shelfPrefab.GetComponentsInChildren<MeshRenderer>();
		// Bounds come from the prefab asset's renderers, so the spacing depends on how the prefab
		// sits in the world.
		Bounds bounds = componentsInChildren[0].bounds;
		MeshRenderer[] array = componentsInChildren;
		foreach (MeshRenderer meshRenderer in array)
		{
			bounds.Encapsulate(meshRenderer.bounds);
		}
		Vector3 vector = bounds.extents * 2f;
		float num = 0.01f;
		Vector3 localPosition = Vector3.zero;
		int num2 = 0;
		for (int j = 0; j < h; j++)
		{
			for (int k = 0; k < w; k++)
			{
				// num2 is checked before increment, so at most slotsToMake shelves are made when the
				// grid has more room; e.g. slotsToMake 3 in a 2x2 grid makes 3.
				if (num2 >= slotsToMake)
				{
					continue;
				}
				num2++;
				int num3 = j * w + k;
				GameObject obj = Object.Instantiate(_shelfPrefab, base.transform);
				GameShelf component = obj.GetComponent<GameShelf>();
				_madeShelves.Add(component);
				component.Init(num3);
				obj.transform.localPosition = localPosition;
				localPosition.x += vector.x + num;
				component.name = num3.ToString();
			}
			localPosition.x = 0f;
			localPosition.y -= vector.y + num;
		}
		// Reversed so the returned list starts from the last shelf made, the bottom-right.
		_madeShelves.Reverse();
		return _madeShelves;
	}
}
