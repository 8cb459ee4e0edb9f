using UnityEngine;

namespace DinoFinder
{
    public static class DFFactoryUtils
    {
        /// <summary>
        /// A new copy of one of the prefabs, picked at random.
        /// </summary>
        public static GameObject InstantiateRandom(GameObject[] prefabs)
        {
            return Object.Instantiate(CollectionUtils.GetRandom(prefabs));
        }
    }
}
