/*
 * Runs the splash scene by starting its animation and sound and pulling the camera in when the
 * device is FatterThan an iPhone in landscape. It leaves for the next scheduled scene on the first
 * press seen after half a second, or when something calls ExitSplashScene directly. _canExit makes
 * the scene change and sound stop happen only once.
 */
using System.Collections.Generic;
using MEC;
using UnityEngine;

public class SplashController : KTController<SplashController>, IControllable
{
    bool _canExit = true;

    public override void Begin(SceneChangeParams s)
    {
        base.Begin(s);
        GetComponent<Animator>().enabled = true;
        GetComponent<AudioSource>().Play();
        if(SingletonMonoBehavior<App>.instance._device.FatterThan(DeviceType.APPLE_IPHONE_LANDSCAPE))
        {
            var cam = GameObject.Find("Camera").GetComponent<Camera>();
            cam.orthographicSize = 0.75f;
        }
        Timing.RunCoroutine(QuickExit());
    }

    IEnumerator<float> QuickExit()
    {
        yield return Timing.WaitForSeconds(0.5f);
        // Polls once per frame until the primary mouse button is down.
        while(Input.GetMouseButton(0) == false)
        {
            yield return Timing.WaitForOneFrame;
        }
        ExitSplashScene();
    }

    public void ExitSplashScene()
    {
        if(_canExit == false)
        {
            return;
        }
        GetComponent<AudioSource>().Stop();
        _canExit = false;
        SingletonMonoBehavior<App>.instance.ChangeScene(SceneSchedule.Next());
    }

    /// <summary>
    /// Explicit IControllable members forward to the inherited fields.
    /// </summary>
    RoutineManager IControllable._routines
    {
        get { return _routines; }
        set { _routines = value; }
    }

    ModalCallback IControllable._highScoreCallback
    {
        get { return _highScoreCallback; }
        set { _highScoreCallback = value; }
    }

    ModalCallback IControllable._pauseMenuCallback
    {
        get { return _pauseMenuCallback; }
        set { _pauseMenuCallback = value; }
    }
}
