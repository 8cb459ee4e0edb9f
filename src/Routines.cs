/*
 * Static front for one RoutineManager, created with GameScene.NONE and false when the class is
 * first used. Every call forwards to it, either by string tag or by owning MonoBehaviour. GetTag
 * registers an owner under a prefix and returns the tag that Kill, Pause, Resume and Unregister
 * take later. The class also initialises pauseable components and reads screen taps.
 */
using UnityEngine;

public static class Routines
{
    public static RoutineManager _routines = new RoutineManager(GameScene.NONE, false);

    public static void UnregisterAll(MonoBehaviour m)
    {
        _routines.UnregisterAll(m);
    }

    public static void Unregister(string s)
    {
        _routines.Unregister(s);
    }

    public static string GetTag(MonoBehaviour m, string prefix)
    {
        // Empty or integer prefixes only draw a warning; registration still goes ahead with them.
        if(string.IsNullOrEmpty(prefix))
        {
            Debug.LogWarning("You are registering an empty tag for go " + m.gameObject.transform.GetHierarchyString() + ". That seems wrong, but OK...");
        }
        else
        {
            int val;
            if(int.TryParse(prefix, out val))
            {
                Debug.LogWarning("You are registering a tag which parses as an int, " + val + ". Be warned that this may collide with a gameobject instance ID, since those are also ints.");
            }
        }
        return _routines.Register(m, prefix);
    }

    public static void RemoveTag(string tag)
    {
        _routines.Unregister(tag);
    }

    public static void Kill(string tag)
    {
        _routines.Kill(tag);
    }

    public static void Pause(string tag)
    {
        _routines.Pause(tag);
    }

    public static void Resume(string tag)
    {
        _routines.Resume(tag);
    }

    public static void Kill(MonoBehaviour m)
    {
        _routines.Kill(m);
    }

    public static void Pause(MonoBehaviour m)
    {
        _routines.Pause(m);
    }

    public static void Resume(MonoBehaviour m)
    {
        _routines.Resume(m);
    }

    public static void KillAll()
    {
        _routines.KillAll();
    }

    public static void PauseAll()
    {
        _routines.PauseAll();
    }

    public static void ResumeAll()
    {
        _routines.ResumeAll();
    }

    public static void Nuke()
    {
        // Kills every routine and then clears the manager, unlike KillAll, which only kills.
        _routines.KillAll();
        _routines.Clear();
    }

    public static void InitPauseables()
    {
        // FindObjectsOfType returns only active objects in loaded scenes, so components created or
        // activated later are not initialised by this call.
        var rbs = Object.FindObjectsOfType<PauseableRigidbody2D>();
        foreach (var rb in  rbs)
        {
            rb.Init();
        }

        var ps = Object.FindObjectsOfType<PauseableParticleSystem>();
        foreach (var r in ps)
        {
            r.Init();
        }

        var ans = Object.FindObjectsOfType<PauseableAnimator>();
        foreach (var a in ans)
        {
            a.Init();
        }
    }

    public static bool TapScreen()
    {
        // Returns true only on the frame the left mouse button goes down while App is not paused.
        if (Input.GetMouseButtonDown(0))
        {
            if (SingletonMonoBehavior<App>.instance._isPaused)
            {
                //eat the tap I guess
                return false;
            }
            return true;
        }
        return false;
    }
}
