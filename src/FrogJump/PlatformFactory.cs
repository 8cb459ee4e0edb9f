/*
 * Builds platforms and reward icons under "PlatformLayer", which Init must look up before any
 * other call. Each platform maker picks a random prefab from the regular or sinking array. It
 * instantiates the prefab at the origin with the prefab's rotation, reports it to the game
 * controller and renames it with a generated tag. GetCurrentReward clones the current mission's
 * thing to find, walks its hierarchy to add zone triggers and init fade icons, then hides the root
 * sprite.
 */
using UnityEngine;

namespace FrogJump
{
	public class PlatformFactory : SingletonKTBehavior<PlatformFactory>
	{
		public GameObject[] _prefabs;
		public GameObject[] _sinkingPrefabs;
		public Sprite[] _sprites;
		private Transform _parent;
		// Use this for initialization
		public void Init()
		{
			_parent = GameObject.Find("PlatformLayer").transform;
		}

		public void ChangeEasySprite(PlatformBehavior p)
		{
			Sprite platformSprite = _sprites[Random.Range(0,_sprites.Length)];
			p._sprite.sprite = platformSprite;
		}

		public GameObject MakeNewPlatform()
		{
			GameObject original = _prefabs[UnityEngine.Random.Range(0,_prefabs.Length)];
			GameObject platform = Instantiate(original, Vector3.zero, original.transform.rotation);
			platform.transform.parent = _parent;

			SingletonKTBehavior<FJGameController>.instance.OnBuiltObj(platform);
			platform.name = StringUtils.MakeTag("plat");
			return platform;
		}

		public GameObject MakeNewSinkingPlatform()
		{
			GameObject original = _sinkingPrefabs[Random.Range(0,_sinkingPrefabs.Length)];
			GameObject platform = Instantiate(original, Vector3.zero, original.transform.rotation);
			platform.transform.parent = _parent;

			SingletonKTBehavior<FJGameController>.instance.OnBuiltObj(platform);
			platform.name = StringUtils.MakeTag("sink");
			return platform;
		}

		private void AddZoneColliders(Transform child)
		{
			// A child whose lower-cased name contains "zone" gets a trigger BoxCollider2D only
			// when it has no Collider2D, so an existing collider is kept.
			bool childIsZone = child.name.ToLower().Contains("zone");
			if (childIsZone && child.GetComponent<Collider2D>() == null)
			{
				BoxCollider2D col = child.gameObject.AddComponent<BoxCollider2D>();
				col.isTrigger = true;
			}
		}
			
		/// <summary>
		/// Depth-first: each node is handled before its children, so every transform in the clone
		/// is visited.
		/// </summary>
		private void RideTree(Transform parent)
		{
			AddZoneColliders(parent);
			if (parent.GetComponent<FadeIcon>() != null)
			{
				parent.GetComponent<FadeIcon>().Init();
			}
			foreach(Transform child in parent)
			{
				RideTree(child);
			}
		}

		public GameObject GetCurrentReward()
		{
			GameObject original = SingletonKTBehavior<FJGameModel>.instance._currentMission._thingToFind;
			GameObject icon = Instantiate(original, _parent);
			RideTree(icon.transform);
			// Only the root renderer is disabled; child sprites keep their state.
			icon.GetComponent<SpriteRenderer>().enabled = false;
			return icon;
		}

	}
}
