/*
 * Drives a Timer from a Start coroutine, printing it around waits, a pause, a resume and resets,
 * so the console shows each call's effect.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class TimerTest : MonoBehaviour
{
    // Use this for initialization
    IEnumerator Start()
    {
        var t = new Timer("test");
        print(t);
        yield return new WaitForSeconds(1f);
        print(t);
        t.Pause();
        print("Paused");
        yield return new WaitForSeconds(.5f);
        print(t);
        t.Resume();
        print("resumed...");
        yield return new WaitForSeconds(.5f);
        print(t);
        print("RESET:");
        t.Reset();
        print(t);
        yield return new WaitForSeconds(.5f);
        print(t);
        // Here the reset happens while paused, so the final print shows how the two interact.
        t.Pause();
        t.Reset();
        yield return new WaitForSeconds(.5f);
        print(t);
    }
}
