// Stand-in for Unity's UnityEngine.Gradient with its color and alpha keys.
using System;
using System.Linq;

namespace UnityEngine
{
    [Serializable]
    public struct GradientColorKey
    {
        public Color color; public float time;
        public GradientColorKey(Color col, float time) { color = col; this.time = time; }
    }

    [Serializable]
    public struct GradientAlphaKey
    {
        public float alpha, time;
        public GradientAlphaKey(float alpha, float time) { this.alpha = alpha; this.time = time; }
    }

    [Serializable]
    public class Gradient
    {
        [SerializeField] GradientColorKey[] m_ColorKeys = { new GradientColorKey(Color.white, 0f), new GradientColorKey(Color.white, 1f) };
        [SerializeField] GradientAlphaKey[] m_AlphaKeys = { new GradientAlphaKey(1f, 0f), new GradientAlphaKey(1f, 1f) };


        public Color Evaluate(float time)
        {
            var c = Sample(m_ColorKeys.Select(k => (k.time, (Vector4)k.color)).ToArray(), time, (Vector4)Color.white);
            var a = Sample(m_AlphaKeys.Select(k => (k.time, new Vector4(k.alpha, 0, 0, 0))).ToArray(), time, Vector4.one);
            return new Color(c.x, c.y, c.z, a.x);
        }

        Vector4 Sample((float time, Vector4 v)[] keys, float t, Vector4 fallback)
        {
            if (keys.Length == 0) return fallback;
            if (t <= keys[0].time) return keys[0].v;
            for (int i = 0; i < keys.Length - 1; i++)
            {
                if (t > keys[i + 1].time) continue;
                float span = keys[i + 1].time - keys[i].time;
                // Always blends linearly between neighbouring keys; Unity's Fixed gradient mode,
                // which holds each key's color, has no counterpart here.
                return Vector4.Lerp(keys[i].v, keys[i + 1].v, span <= 0f ? 1f : (t - keys[i].time) / span);
            }
            return keys[keys.Length - 1].v;
        }
    }
}
