/*
 * First-in, first-out queue of pending scene changes. Init or Clear must run before Add, because
 * _future starts null. Next on an empty queue returns params for NONE, which SceneChangeParams
 * reroutes to LivingRoom.
 */
using System.Collections.Generic;
using UnityEngine;

public static class SceneSchedule
{
    public static List<SceneChangeParams> _future;

    public static void Init()
    {
        Clear();
    }

    public static void Clear()
    {
        _future = new List<SceneChangeParams>();
    }

    public static void Add(GameScene g)
    {
        _future.Add(new SceneChangeParams(g));
    }

    public static void Add(SceneChangeParams scp)
    {
        _future.Add(scp);
    }

    public static SceneChangeParams Next()
    {
        if (_future.Count == 0)
        {
            return new SceneChangeParams(GameScene.NONE);
        }

        var next = _future[0];
        _future.RemoveAt(0);
        return next;
    }
}
