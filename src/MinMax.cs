using System;
using UnityEngine;

/// <summary>
/// A float range from _min to _max, set in the inspector or in code. _min may be larger than
/// _max (e.g. 800 to 0), and every member then works in that direction.
/// A value type, so assigning one to another field keeps an independent copy (MRObject and
/// FJObject keep their original gaps this way). == is defined so a range can be compared
/// with null, which is never true.
/// </summary>
[Serializable]
public struct MinMax
{
    public float _min;
    public float _max;

    public MinMax(float min, float max)
    {
        _min = min;
        _max = max;
    }

    /// <summary>
    /// A random value between the two ends. An end that is not included is never returned,
    /// unless both ends are the same value.
    /// </summary>
    public float GetRandom(bool includeMin = true, bool includeMax = true)
    {
        float r = UnityEngine.Random.Range(_min, _max);
        if (_min == _max)
        {
            return r;
        }
        while ((!includeMin && r == _min) || (!includeMax && r == _max))
        {
            r = UnityEngine.Random.Range(_min, _max);
        }
        return r;
    }

    /// <summary>
    /// A random whole number with both (rounded) ends included: 0..1 gives 0 or 1.
    /// </summary>
    public int GetRandomInt()
    {
        int low = Mathf.RoundToInt(Mathf.Min(_min, _max));
        int high = Mathf.RoundToInt(Mathf.Max(_min, _max));
        return UnityEngine.Random.Range(low, high + 1);
    }

    /// <summary>
    /// t 0 gives _min, t 1 gives _max; t is clamped to 0..1.
    /// </summary>
    public float GetLerped(float t)
    {
        return Mathf.Lerp(_min, _max, t);
    }

    /// <summary>
    /// Where v lies in the range: _min gives 0, _max gives 1. Not clamped, so values outside
    /// the range give less than 0 or more than 1. An empty range gives 0.
    /// </summary>
    public float PercentIn(float v)
    {
        if (_max == _min)
        {
            return 0f;
        }
        return (v - _min) / (_max - _min);
    }

    public float Clamp(float v)
    {
        return Mathf.Clamp(v, Mathf.Min(_min, _max), Mathf.Max(_min, _max));
    }

    /// <summary>
    /// True when v is between the ends, both included.
    /// </summary>
    public bool IsInRange(float v)
    {
        return v >= Mathf.Min(_min, _max) && v <= Mathf.Max(_min, _max);
    }

    public static bool operator ==(MinMax a, MinMax b)
    {
        return a._min == b._min && a._max == b._max;
    }

    public static bool operator !=(MinMax a, MinMax b)
    {
        return !(a == b);
    }

    public override string ToString()
    {
        return "MinMax(" + _min + " to " + _max + ")";
    }
}
