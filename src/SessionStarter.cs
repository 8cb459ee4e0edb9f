/*
 * Initializes the assigned Session on start, stores one preference, then prints it back.
 */
using DinoFinder;
using MEC;
using UnityEngine;

public class SessionStarter : KTBehavior
{
    public Session s;

    void Start()
    {
        s.Init();
        s.SetPref("boob", 42);
        print(s.GetPref("boob", 0));
    }
}
