/*
 * Forwards ExitSplashScene to the SplashController singleton, which ignores repeated calls.
 */
using UnityEngine;

public class SplashSceneLink : KTBehavior 
{
    public void ExitSplashScene()
    {
        SingletonKTBehavior<SplashController>.instance.ExitSplashScene();
    }
}
