/*
 * Puts one randomly chosen background under the scene's BGLayer object and removes any earlier
 * ones. Init must run first so the layer is known.
 */
using UnityEngine;
using Object = UnityEngine.Object;
namespace DinoFinder
{
    public class BGFactory : SingletonKTBehavior<BGFactory> {

        private Transform _bgLayer;

        public void Init(){
            _bgLayer = GameObject.Find("BGLayer").transform;
        }

        public GameObject MakeBG(GameObject[] backgrounds){
            GameObject bg = DFFactoryUtils.InstantiateRandom(backgrounds);
            // Old children are cleared before the new background is parented, so the new one is
            // not caught in this loop.
            foreach(Transform child in _bgLayer){
                Destroy(child.gameObject);
            }
            bg.transform.parent = _bgLayer;
            bg.transform.position = Vector3.zero;
            // Sorting order -1000 draws it behind sprites with higher orders.
            bg.GetComponent<SpriteRenderer>().sortingOrder = -1000;
            return bg;
        }

    }
}
