using UnityEngine;

namespace MoonRider
{
    /// <summary>
    /// On the moon: plays its death and respawn through the moon's crossfade.
    /// </summary>
    public class MoonManager : KTBehavior
    {
        public void OnDie()
        {
            MoonCrossfade.instance.OnMoonDie();
        }

        public void OnRespawn()
        {
            MoonCrossfade.instance.OnMoonRespawn();
        }
    }
}
