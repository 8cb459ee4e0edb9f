using UnityEngine;

namespace FrogJump
{
    /// <summary>
    /// Makes flies among the pads; Init must run before any Make call.
    /// </summary>
    public class FlyFactory : SingletonKTBehavior<FlyFactory>
    {
        public GameObject _flyPrefab;
        private Transform _parent;

        public void Init()
        {
            _parent = GameObject.Find("PlatformLayer").transform;
        }

        /// <summary>
        /// Keeps the prefab's position, so its height stays unless the caller moves it. Like the
        /// other factories, the fly is recorded in the model's built list.
        /// </summary>
        public GameObject MakeNewFly()
        {
            GameObject fly = Instantiate(_flyPrefab);
            fly.transform.SetParent(_parent);
            SingletonKTBehavior<FJGameModel>.instance._builtObjects.Add(fly);
            return fly;
        }
    }
}
