/*
 * Creates a floor from a random prefab in _floorPrefabs at the origin, keeping the prefab's
 * rotation. It attaches DestroyWhenOffscreenBehavior tied to the main camera.
 */
using System;
using UnityEngine;
using Random = UnityEngine.Random;

namespace MoonRider
{
    public class FloorFactory : SingletonKTBehavior<FloorFactory>
    {
        public GameObject[] _floorPrefabs;

        public void Init()
        {
        }

        public GameObject CreateFloor()
        {
            // The integer Random.Range excludes the upper bound, so every index is valid; an empty
            // array throws.
            GameObject whatGround = _floorPrefabs[Random.Range(0, _floorPrefabs.Length)];
            
            GameObject newFloor = Instantiate(whatGround, Vector3.zero, whatGround.transform.rotation);
            newFloor.AddComponent<DestroyWhenOffscreenBehavior>().Init(MRVO.instance._mainCamera);
            return newFloor;
        }
    }
}
