/*
 * Waits one second after the object starts, then fires the Animator's "ready" trigger; Unity runs
 * a Start that returns IEnumerator as a coroutine.
 */
using System.Collections.Generic;
using MEC;
using UnityEngine;

namespace TroubleCat
{
    public class StartSplashAnimationWhenReady : KTBehavior
    {
        System.Collections.IEnumerator Start ()
        {
            yield return new WaitForSeconds(1);
            GetComponent<Animator>().SetTrigger("ready");
        }
    }
}
