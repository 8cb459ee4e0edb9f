using System;
using System.Collections.Generic;
using MEC;
using UnityEngine;

public static class TimeUtils
{
    /// <summary>
    /// MEC's default slow-update rate is 7 ticks a second.
    /// </summary>
    const float SLOW_UPDATE_SECONDS = 1f / 7f;

    /// <summary>
    /// Seconds since 1 Jan 1970 (UTC), from the device clock.
    /// </summary>
    public static long GetUnixTime()
    {
        return DateTimeOffset.UtcNow.ToUnixTimeSeconds();
    }

    /// <summary>
    /// Local date and time of a GetUnixTime stamp.
    /// </summary>
    public static DateTime UnixTimeStampToDateTime(long unixTimeStamp)
    {
        return DateTimeOffset.FromUnixTimeSeconds(unixTimeStamp).LocalDateTime;
    }

    /// <summary>
    /// Real seconds passed since realtimeStart, a Time.realtimeSinceStartup reading.
    /// </summary>
    public static float GetDuration(float realtimeStart)
    {
        return Time.realtimeSinceStartup - realtimeStart;
    }

    /// <summary>
    /// For Timing.RunCoroutine: calls onFrame once every frame, starting next frame, until the
    /// owner is destroyed or the coroutine is killed.
    /// </summary>
    public static IEnumerator<float> DoUpdate(Action onFrame, MonoBehaviour owner)
    {
        while (true)
        {
            yield return Timing.WaitForOneFrame;
            if (owner == null)
            {
                yield break;
            }
            onFrame();
        }
    }

    /// <summary>
    /// Like DoUpdate, but calls onTick only at the slow-update rate.
    /// </summary>
    public static IEnumerator<float> DoSlowUpdate(Action onTick, MonoBehaviour owner)
    {
        while (true)
        {
            yield return Timing.WaitForSeconds(SLOW_UPDATE_SECONDS);
            if (owner == null)
            {
                yield break;
            }
            onTick();
        }
    }
}
