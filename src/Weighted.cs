using System;
using System.Collections.Generic;

/// <summary>
/// A table of keys, each picked by Roll with a chance in proportion to its weight.
/// </summary>
[Serializable]
public class Weighted
{
    [Serializable]
    public class Entry
    {
        public string _key;
        public float _weight;
    }

    public string _name;
    public List<Entry> _entries = new List<Entry>();

    public Weighted(string name)
    {
        _name = name;
    }

    public void AddKey(string key, float weight)
    {
        _entries.Add(new Entry { _key = key, _weight = weight });
    }

    /// <summary>
    /// A random entry as key and weight: weights 3 and 1 pick the first three times in four.
    /// </summary>
    public KeyValuePair<string, float> Roll()
    {
        float total = 0f;
        foreach (Entry e in _entries)
        {
            total += e._weight;
        }
        float r = UnityEngine.Random.value * total;
        Entry picked = null;
        foreach (Entry e in _entries)
        {
            if (e._weight <= 0f) continue;
            picked = e;
            if (r < e._weight) break;
            r -= e._weight;
        }
        if (picked == null)
        {
            throw new InvalidOperationException("Weighted " + _name + " has no key with a weight above 0.");
        }
        return new KeyValuePair<string, float>(picked._key, picked._weight);
    }
}
