using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
 
public class EnumUtils
{
    /// <summary>
    /// The int overload of Random.Range excludes the max, so indexes 0 to Length-1 can all be
    /// picked.
    /// </summary>
    public static T GetRandomEnum<T>(){
        System.Array A = Enum.GetValues(typeof(T));
        T V = (T)A.GetValue(UnityEngine.Random.Range(0, A.Length));
        return V;
    }

    // https://stackoverflow.com/questions/972307/can-you-loop-through-all-enum-values
    public static IEnumerable<T> GetValues<T>()
    {
        return Enum.GetValues(typeof(T)).Cast<T>();
    }

    // https://stackoverflow.com/questions/509525/getting-values-from-string
    // Note doesn't have to be enum, but you lose restrictions.
    public static TEnum Parse<TEnum>(string value) where TEnum : struct
    {
        // does not support Enum.Parse(type, value, stringComparison)
        return (TEnum)Enum.Parse(typeof(TEnum), value);
    }

}
