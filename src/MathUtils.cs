/*
 * Snaps floats and each vector component to the nearest multiple of a step, and returns a random
 * sign of -1 or 1.
 */
using UnityEngine;

public static class MathUtils 
{
    public static float RoundTo(float value, float rounding)
    {
        // Example: 7.3 with step 0.5 gives Round(14.6) = 15, times 0.5 = 7.5.
        return Mathf.Round(value / rounding) * rounding;
    }
    
    public static Vector2 RoundTo(Vector2 v, float rounding)
    {
        return new Vector2(RoundTo(v.x, rounding), RoundTo(v.y, rounding));
    }

    public static Vector3 RoundTo(Vector3 v, float rounding)
    {
        return new Vector3(RoundTo(v.x, rounding), RoundTo(v.y, rounding), RoundTo(v.z, rounding));
    }

    public static int RandDirection()
    {
        return UnityEngine.Random.value > 0.5f ? -1 : 1;
    }
}
