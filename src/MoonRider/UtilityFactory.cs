/*
 * Spawns roadside props under the UtilityLayer object, which Init finds, so Init must run first.
 * Both builders instantiate at the origin, decorate with a random integer from MinMax(0, 1),
 * attach a parallaxer marked with the object type, and register pixel-lit components with the game
 * model.
 */
using MEC;
using UnityEngine;
using UnityEngine.Playables;

namespace MoonRider
{
	public class UtilityFactory : SingletonKTBehavior<UtilityFactory>
	{
		public GameObject _polePrefab;
		public GameObject[] _randomlyPlaceable;
		Transform _utilityParent;

		public void Init()
		{
			_utilityParent = GameObject.Find("UtilityLayer").transform;
		}
		
		public GameObject MakeNewTelephonePole()
		{
			var pole = Instantiate(_polePrefab, Vector3.zero, _polePrefab.transform.rotation);
			pole.GetComponent<RandomisePole>().Init();
			DecorationFactory.instance.DecorateObject(pole, new MinMax(0f, 1f).GetRandomInt());
			pole.transform.parent = _utilityParent;
			var parallaxer = pole.AddComponent<BuiltObjectParallaxer>();
			parallaxer.Init(MRObjectType.TELE_UTIL);
			foreach (Transform child in pole.transform)
			{
				// Only children whose names contain "pole" become lit objects; the other children
				// of the pole are left as they are.
				if (!child.name.Contains("pole")) continue;
				var p = child.gameObject.AddComponent<PixelLitObject>();
				p.Init(.15f);
				MRGameModel.instance.RegisterLitObject(p);
			}
			return pole;
		}

		public GameObject MakeNewUtility()
		{
			var prefab = _randomlyPlaceable[Random.Range(0, _randomlyPlaceable.Length)];
			var pole = Instantiate(prefab, Vector3.zero, _polePrefab.transform.rotation);
			DecorationFactory.instance.DecorateObject(pole, new MinMax(0f, 1f).GetRandomInt());
			var p = pole.AddComponent<PixelLitObject>();
			p.Init(.15f);
			MRGameModel.instance.RegisterLitObject(p);
			// A sorting order of -1 draws random utilities behind renderers at the default order
			// of 0.
			pole.GetComponent<SpriteRenderer>().sortingOrder = - 1;
			var parallaxer = pole.AddComponent<BuiltObjectParallaxer>();
			parallaxer.Init(MRObjectType.RAND_UTIL);
			pole.transform.parent = _utilityParent;
			return pole;
		}
	}
}
