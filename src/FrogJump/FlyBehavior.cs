using DG.Tweening;
using UnityEngine;

namespace FrogJump
{
    /// <summary>
    /// A fly buzzing around where it was placed until the frog eats it.
    /// </summary>
    public class FlyBehavior : KTBehavior
    {
        Vector3 _home;
        string _tag;

        public void Init()
        {
            _tag = Routines.GetTag(this, "fly");
            _home = transform.localPosition;
            Buzz();
        }

        /// <summary>
        /// Chains itself through OnComplete, wandering within 0.05 of where it was placed.
        /// </summary>
        void Buzz()
        {
            Vector3 movement = VectorUtils.GetRandomDirections(new Vector3(1, 1, 0)) * 0.05f * Random.value;
            transform.DOLocalMove(_home + movement, 0.1f + Random.value * 0.2f).SetEase(Ease.InOutSine).OnComplete(Buzz).SetId(_tag);
        }

        public void BeEaten()
        {
            Routines.Kill(_tag);
            SoundLibrary.instance.PlaySound("fly_eat", 0.1f);
            Destroy(gameObject);
        }
    }
}
