// Stand-in for SPStudios Inspectionary: a serializable Dictionary and the attribute that labels its inspector columns.
using System;
using System.Collections.Generic;

[Serializable]
public class SerializableDictionary<TKey, TValue> : Dictionary<TKey, TValue>
{
}

[AttributeUsage(AttributeTargets.Field)]
public class InspectionaryAttribute : Attribute
{
    public InspectionaryAttribute(string keyLabel, string valueLabel)
    {
    }
}
