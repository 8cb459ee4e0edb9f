using System;
using System.Collections.Generic;
using MEC;
using UnityEngine;
using UnityEngine.Events;
using Xunit;

// Routines: the tags it hands out, and what Kill and Nuke stop (MEC coroutines and DOTween tweens).
public class RoutinesTests
{
    public RoutinesTests()
    {
        Engine.Reset();
    }

    static IEnumerator<float> CountFrames(Action tick)
    {
        while (true)
        {
            tick();
            yield return Timing.WaitForOneFrame;
        }
    }

    [Fact]
    public void GetTagGivesEachCallItsOwnTag()
    {
        // TutorialBuildingView asks twice with the same prefix on the same object and kills the
        // tags apart.
        var owner = new GameObject("view").AddComponent<PowerArrowAnimator>();
        string first = Routines.GetTag(owner, "fiadet");
        string second = Routines.GetTag(owner, "fiadet");
        Assert.NotEqual(first, second);

        int secondTicks = 0;
        Timing.RunCoroutine(CountFrames(() => secondTicks++), second);
        Routines.Kill(first);
        Engine.Step(3);

        Assert.True(secondTicks >= 3);
    }

    [Fact]
    public void KillByTagStopsThePulseCoroutineAndItsTween()
    {
        var go = new GameObject("arrow");
        go.AddComponent<SpriteRenderer>();
        var arrow = go.AddComponent<PowerArrowAnimator>();
        arrow.Init();

        // Full power starts the Bulge coroutine, which scales up with a tween under the same tag.
        arrow.UpdateState(1f);
        Engine.Step(10);
        Assert.True(go.transform.localScale.x > 1.01f);

        // StopBulge: Routines.Kill(tag), then the scale is snapped back. A live tween would keep
        // growing it; a live coroutine would start the next pulse after 2 x _bulgeTime.
        arrow.Show(true, false);
        Engine.Step(90);

        Assert.Equal(1f, go.transform.localScale.x);
    }

    [Fact]
    public void NukeSparesTheUnregisteredBackButtonPolling()
    {
        var back = new GameObject("App").AddComponent<AndroidBackButton>();
        back.Init();
        int backs = 0;
        var onBack = new UnityEvent();
        onBack.AddListener(() => backs++);
        back.Set(new BackButtonEvent(onBack, BackButtonEventType.PAUSER));

        var owner = new GameObject("sceneThing").AddComponent<PowerArrowAnimator>();
        int sceneTicks = 0;
        Timing.RunCoroutine(CountFrames(() => sceneTicks++), Routines.GetTag(owner, "scene"));

        Routines.Nuke();
        int ticksAtNuke = sceneTicks;
        Input.SetKeyDown(KeyCode.Escape);
        Engine.Step(2);

        Assert.Equal(1, backs);
        Assert.Equal(ticksAtNuke, sceneTicks);
    }
}
