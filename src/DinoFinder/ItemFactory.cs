using UnityEngine;

namespace DinoFinder
{
	public class ItemFactory : SingletonKTBehavior<ItemFactory>
	{
		public GameObject[] _itemPrefabs;

		/// <summary>
		/// A copy of prefab (a random one of _itemPrefabs when null), at a random spot in the
		/// level's item range.
		/// </summary>
		public ItemBehavior MakeItem(DFLevel level, GameObject prefab)
		{
			GameObject item = prefab != null ? Instantiate(prefab) : DFFactoryUtils.InstantiateRandom(_itemPrefabs);
			item.transform.position = new Vector3(level._itemXRange.GetRandom(), level._itemYRange.GetRandom(), 0f);
			return item.GetComponent<ItemBehavior>();
		}
	}
}
