/*
 * Shuffles collections in place and picks random elements using Unity's generator; each shuffle
 * returns the instance it was given, already reordered.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public static class CollectionUtils
{
    public static List<T> Shuffle<T>(List<T> list)
    {
        for (int i = list.Count; i > 1; i--)
        {
            // Random.value can be exactly 1, so Min caps r at i-1: for i = 5 and value 1,
            // FloorToInt gives 5, capped to 4.
            int r = Mathf.Min(Mathf.FloorToInt(UnityEngine.Random.value * i), i - 1);
            T temp = list[r];
            list[r] = list[i - 1];
            list[i - 1] = temp;
        }
        return list;
    }

    public static T[] Shuffle<T>(this T[] array)
    {
        for (int i = array.Length; i > 1; i--)
        {
            int r = Mathf.Min(Mathf.FloorToInt(UnityEngine.Random.value * i), i - 1);
            T temp = array[r];
            array[r] = array[i - 1];
            array[i - 1] = temp;
        }
        return array;
    }

    public static T GetRandom<T>(T[] array)
    {
        // Subtracting 0.0001 keeps the index below Length when value is 1; an empty array throws.
        int index = Mathf.FloorToInt((array.Length - 0.0001f) * UnityEngine.Random.value);
        return array[index];
    }

    public static T GetRandom<T>(List<T> list)
    {
        int index = Mathf.FloorToInt((list.Count - 0.0001f) * UnityEngine.Random.value);
        return list[index];
    }
}
