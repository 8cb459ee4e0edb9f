/*
 * Spawns random pond scenery from inspector prefab arrays, each kind under its own layer
 * transform. Init looks those layers up by name and must run before any Make call. Every Make
 * method goes through MakeRandomThing, which picks a prefab, clones it, mirrors it half the time,
 * parents it and adds it to FJGameModel's built-object list. Reeds and background trees get extra
 * setup afterward.
 */
using UnityEngine;

namespace FrogJump
{
    public class ShrubberyFactory : SingletonKTBehavior<ShrubberyFactory>
    {
        private Transform _middleLilyParent;
        private Transform _reedParent;
        private Transform _rockParent;
        private Transform _bgTreeParent;

        public GameObject[] _rocks;
        public GameObject[] _middleLillies;
        public GameObject[] _reeds;
        public GameObject[] _bgTrees;
        public GameObject[] _unusualItems;

        private int _treeOrderNdx;
        private int _treeOrderMax = 10;
        
        public void Init() 
        {
            _middleLilyParent = GameObject.Find("MiddleLilyLayer").transform;
            _reedParent = GameObject.Find("ReedLayer").transform;
            _rockParent = GameObject.Find("RockLayer").transform;
            _bgTreeParent = GameObject.Find("BGTreeParent").transform;
        }

        public GameObject MakeRandomThing(GameObject[] prefabs, Transform parent)
        {
            // Integer Range excludes its upper bound, so every index can come up; the array needs
            // at least one prefab.
            GameObject prefab = prefabs[Random.Range(0, prefabs.Length)];
            // Cloned at the world origin; SetParent below keeps the world position, so callers
            // place the object afterward.
            GameObject go = Instantiate(prefab, Vector3.zero, prefab.transform.rotation);

            if(Random.value > 0.5f)
                go.GetComponent<SpriteRenderer>().flipX = true;

            go.transform.SetParent(parent);

            SingletonKTBehavior<FJGameModel>.instance._builtObjects.Add(go);
            return go;
        }

        public GameObject MakeRock()
        {
            return MakeRandomThing(_rocks, _rockParent);
        }
        
        public GameObject MakeMiddleLily()
        {
            return MakeRandomThing(_middleLillies, _middleLilyParent);
        }

        public GameObject MakeReed()
        {
            GameObject go = MakeRandomThing(_reeds, _reedParent);
            // Follows MakeRandomThing so the wind animation gets the mirror choice already made.
            go.GetComponent<WindySprite>().Init(go.GetComponent<SpriteRenderer>().flipX);
            return go;
        }

        public GameObject MakeBGTree()
        {
            // Offsets cycle 1 to 9 then 0, because the tenth call reaches 10 and resets; each
            // offset is subtracted from the new tree's sorting order.
            _treeOrderNdx++;

            if(_treeOrderMax == _treeOrderNdx)
                _treeOrderNdx = 0;

            GameObject go = MakeRandomThing(_bgTrees, _bgTreeParent);

            SpriteRenderer spRen = go.GetComponent<SpriteRenderer>();
            spRen.sortingOrder -= _treeOrderNdx;
            
            return go;
        }

        public GameObject MakeUnusualItem()
        {
            // Shares the middle lily layer rather than having a parent of its own.
            return MakeRandomThing(_unusualItems, _middleLilyParent);
        }
    }
}
