/*
 * Spawns houses, trees and tutorial buildings by drawing prefabs from Deck instances, one per
 * category, built in Init from the serialized arrays. The public MakeHouse maps an MRObjectType to
 * its deck. The private overload instantiates the drawn prefab, attaches offscreen destruction and
 * a PixelLitObject registered with the game model, and initializes a TutorialBuildingView if the
 * prefab has one. Init must run before any MakeHouse call.
 */
using UnityEngine;

namespace MoonRider
{
    public class HouseFactory : SingletonKTBehavior<HouseFactory>
    {
        public GameObject[] _forePrefabs;
        public GameObject[] _midPrefabs;
        public GameObject[] _bgPrefabs;
        public GameObject[] _tutorialPrefabs;
        public GameObject[] _trees;
        
        private Deck<GameObject> _fore;
        private Deck<GameObject> _mid;
        private Deck<GameObject> _bg;
        private Deck<GameObject> _tutorials;
        private Deck<GameObject> _treeDeck;
        
        public void Init()
        {
            _fore = new Deck<GameObject>();
            _mid = new Deck<GameObject>();
            _bg = new Deck<GameObject>();
            _treeDeck = new Deck<GameObject>();
            _tutorials = new Deck<GameObject>();
            
            _fore.Init(_forePrefabs);
            _mid.Init(_midPrefabs);
            _bg.Init(_bgPrefabs);
            _treeDeck.Init(_trees);
            _tutorials.Init(_tutorialPrefabs);
        }
        
        /// <summary>
        /// HOUSE maps to the middle-layer deck. Any type not listed returns null, so callers must
        /// handle a missing object.
        /// </summary>
        public GameObject MakeHouse(MRObjectType t)
        {
            if (t == MRObjectType.BG_HOUSE)
            {
                return MakeHouse(_bg);
            }
            if (t== MRObjectType.FORE_HOUSE)
            {
                return MakeHouse(_fore);
            }
            if (t == MRObjectType.HOUSE)
            {
                return MakeHouse(_mid);
            }
            if (t == MRObjectType.TUTORIAL_BUILDING)
            {
                return MakeHouse(_tutorials);
            }
            if (t == MRObjectType.TREE)
            {
                return MakeHouse((_treeDeck));
            }

            return null;
        }
     
        GameObject MakeHouse(Deck<GameObject> d)
        {
            // Which prefab comes out is up to Deck. The instance keeps the prefab's rotation and
            // is placed at the origin for the caller to position.
            GameObject randHouse = d.Get();
            GameObject newHouse = Instantiate(randHouse, Vector3.zero, randHouse.transform.rotation);

            newHouse.AddComponent<DestroyWhenOffscreenBehavior>().Init(MRVO.instance._mainCamera);
            // The lit component is added here and registered with the model, so every spawned
            // object gets one whether or not its prefab has it.
            PixelLitObject lit = newHouse.AddComponent<PixelLitObject>();
            lit.Init(.15f);
            MRGameModel.instance.RegisterLitObject(lit);
            TutorialBuildingView building = newHouse.GetComponent<TutorialBuildingView>();
            if (building != null)
            {
                building.Init();
            }
            return newHouse;
        }
    }
}
