/*
 * Builds star objects at runtime. Init sorts the sprite table by value. GetRandomStar instantiates
 * a random prefab, turns it by a random right angle, picks a sprite through GetStarSprite and
 * passes reason, sprite and value to the star's StarBehavior. GetStarSprite depends on that
 * ascending order, so Init must run first.
 */
using System.Linq;
using UnityEngine;
using static Routines;

namespace MoonRider
{
    public class StarFactory : SingletonKTBehavior<StarFactory>
    {
        public GameObject[] _starPrefabs;
        public StarSprite[] _starSpritesAndValues;

        public void Init()
        {
            _starSpritesAndValues = _starSpritesAndValues.OrderBy(o => o._value).ToArray();
        }

        public StarBehavior GetRandomStar(StarState reason)
        {
            var prefab = _starPrefabs[Random.Range(0, _starPrefabs.Length)];
            var star = Instantiate(prefab, Vector3.zero, prefab.transform.rotation);
            star.name = star.GetInstanceID().ToString();
            var starZ = star.transform.eulerAngles;
            // Integer Random.Range excludes its upper bound, so z comes out as 0, 90 or 180, never
            // 270.
            starZ.z = Random.Range(0, 3) * 90;
            star.transform.eulerAngles = starZ;
            var starBehavior = star.GetComponent<StarBehavior>();
            // Every star made here has value 1, so it gets a sprite from the first entry whose
            // value is 1 or more.
            var value = 1;
            var sprite = GetStarSprite(value);
            star.AddComponent<DestroyWhenOffscreenBehavior>().Init(MRVO.instance._mainCamera);
            
            starBehavior.Init(reason, sprite, value);
            return starBehavior;
        }

        public Sprite GetStarSprite(int value)
        {
            for (var c = 0; c < _starSpritesAndValues.Length; c++)
            {
                var sp = _starSpritesAndValues[c];
                // The table is sorted ascending, so the first entry at or above the request is the
                // smallest fit. For example, with entries valued 1, 5 and 10, a request of 3 draws
                // from the entry valued 5.
                if (sp._value >= value)
                {
                    return sp._sprites[Random.Range(0, sp._sprites.Length)];
                }
            }
            // Reached when the table is empty or every entry's value is below the request; the
            // caller then receives null.
            Debug.LogError("Could not find star sprite with value: " + value);
            return null;
        }
    }

    [System.Serializable]
    public class StarSprite
    {
        public Sprite[] _sprites;
        public int _value;
    }
}
