/*
 * Spawns random clouds and sky oddities under SkyLayer, which Init finds and which must be set
 * first. MakeRandomThing follows the same spawn path as the scenery factory. It then also renames
 * the clone to its prefab's name, starts any BuiltObjectMover at 1, and adds the movers of objects
 * named with "Cloud" to FJGameModel's cloud list.
 */
using UnityEngine;

namespace FrogJump
{
    public class SkyFactory : SingletonKTBehavior<SkyFactory>
    {
        private Transform _skyLayer;
        public GameObject[] _clouds;
        public GameObject[] _unusualObjects;

        public void Init() 
        {
            _skyLayer = GameObject.Find("SkyLayer").transform;
        }

        public GameObject MakeRandomThing(GameObject[] prefabs, Transform parent)
        {
            GameObject prefab = prefabs[Random.Range(0, prefabs.Length)];
            GameObject go = Instantiate(prefab, Vector3.zero, prefab.transform.rotation);

            if(Random.value > 0.5f)
                go.GetComponent<SpriteRenderer>().flipX = true;

            go.transform.SetParent(parent);

            SingletonKTBehavior<FJGameModel>.instance._builtObjects.Add(go);

            // Drops Unity's "(Clone)" suffix, so the Cloud check below sees the prefab name.
            go.name = prefab.name;

            BuiltObjectMover bom = go.GetComponent<BuiltObjectMover>();

            if(bom != null)
            {
                bom.Init(1f);

                // Objects without a BuiltObjectMover never join the cloud list, whatever their
                // name.
                if(go.name.Contains("Cloud"))
                {
                    SingletonKTBehavior<FJGameModel>.instance._clouds.Add(bom);
                }
            }

            return go;
        }

        public GameObject MakeCloud()
        {
            return MakeRandomThing(_clouds, _skyLayer);
        }

        public GameObject MakeUnusualObject()
        {
            return MakeRandomThing(_unusualObjects, _skyLayer);
        }
    }
}
