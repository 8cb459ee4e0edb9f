/*
 * Instantiates shelf prefabs in a grid under this transform, sized by the prefab's combined mesh
 * bounds, and returns the shelves that were made.
 */
using System.Collections.Generic;
using UnityEngine;

public class GameShelfArea : KTBehavior
{
	public GameObject _shelfPrefab;

	public List<GameShelf> _madeShelves;

	/// <summary>
	/// Fills rows left to right along +x and steps each new row down along -y, leaving a 0.01 gap
	/// between cells. Each shelf is named by its grid index j*w+k. The prefab needs at least one
	/// MeshRenderer, because the first renderer's bounds seed the union. The list is reversed
	/// before it is returned, so a 2x2 grid with 4 slots returns shelves 3, 2, 1, 0.
	/// </summary>
	public List<GameShelf> Init(int w, int h, int slotsToMake)
	{
		_madeShelves = new List<GameShelf>();
		MeshRenderer[] componentsInChildren = _shelfPrefab.GetComponentsInChildren<MeshRenderer>();
		Bounds bounds = componentsInChildren[0].bounds;
		foreach (MeshRenderer meshRenderer in componentsInChildren)
		{
			bounds.Encapsulate(meshRenderer.bounds);
		}
		// Extents are half-sizes, so doubling them gives the full width and height of one shelf
		// cell.
		Vector3 size = bounds.extents * 2f;
		float gap = 0.01f;
		Vector3 localPosition = Vector3.zero;
		int made = 0;
		for (int j = 0; j < h; j++)
		{
			for (int k = 0; k < w; k++)
			{
				// made is checked before increment, so at most slotsToMake shelves are made when the
				// grid has more room; e.g. slotsToMake 3 in a 2x2 grid makes 3.
				if (made >= slotsToMake)
				{
					continue;
				}
				made++;
				int index = j * w + k;
				GameObject shelfObject = Object.Instantiate(_shelfPrefab, base.transform);
				GameShelf shelf = shelfObject.GetComponent<GameShelf>();
				_madeShelves.Add(shelf);
				shelf.Init(index);
				shelfObject.transform.localPosition = localPosition;
				localPosition.x += size.x + gap;
				shelf.name = index.ToString();
			}
			localPosition.x = 0f;
			localPosition.y -= size.y + gap;
		}
		_madeShelves.Reverse();
		return _madeShelves;
	}
}
