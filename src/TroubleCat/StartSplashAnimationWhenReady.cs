using System.Collections.Generic;
using MEC;
using UnityEngine;

namespace TroubleCat
{
    public class StartSplashAnimationWhenReady : KTBehavior
    {
        /// <summary>
        /// Waits one second before firing the Animator's "ready" trigger.
        /// </summary>
        IEnumerator<float> Start ()
        {
            yield return Timing.WaitForSeconds(1);
            GetComponent<Animator>().SetTrigger("ready");
        }
    }
}
