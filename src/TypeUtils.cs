using System;

public static class TypeUtils
{
    /// <summary>
    /// Reads back a value written with ToString(): numbers, bools, strings and enum names.
    /// Uses the current culture, as ToString() does.
    /// </summary>
    public static T Parse<T>(string s)
    {
        Type t = typeof(T);
        if (t == typeof(string))
        {
            return (T)(object)s;
        }
        if (t.IsEnum)
        {
            return (T)Enum.Parse(t, s);
        }
        return (T)Convert.ChangeType(s, t);
    }
}
