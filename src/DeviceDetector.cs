using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// What the screen's shape says about the device. Thinness is the long side over the short side,
/// so an iPad (4:3) is 1.333 and a 16:9 phone 1.778; a thinner screen has the larger number.
/// </summary>
public class DeviceInfo
{
    public DeviceType _type;
    public float _thinness;
    public float _howMuchThinnerThaniPad;

    public DeviceInfo(DeviceType type, float thinness)
    {
        _type = type;
        _thinness = thinness;
        _howMuchThinnerThaniPad = thinness / DeviceDetector.GetThinness(DeviceType.APPLE_IPAD_LANDSCAPE);
    }

    public bool ThinnerThan(DeviceType other)
    {
        return _thinness > DeviceDetector.GetThinness(other) + DeviceDetector.Tolerance;
    }

    public bool FatterThan(DeviceType other)
    {
        return _thinness < DeviceDetector.GetThinness(other) - DeviceDetector.Tolerance;
    }
}

/// <summary>
/// Works out the device from the screen's aspect: the known device whose aspect (and, for Apple
/// devices, orientation) is nearest, or UNKNOWN when none is within the tolerance.
/// </summary>
public static class DeviceDetector
{
    /// <summary>
    /// Aspects closer than this count as the same shape.
    /// </summary>
    internal const float Tolerance = 0.02f;

    // In enum order, so of two devices with the same shape (8:5 and 16:10) the first is chosen.
    static readonly Dictionary<DeviceType, float> _thinnesses = new Dictionary<DeviceType, float>
    {
        { DeviceType.APPLE_IPAD_PORTRAIT, 4f / 3f },
        { DeviceType.APPLE_IPAD_LANDSCAPE, 4f / 3f },
        { DeviceType.APPLE_IPHONE_LANDSCAPE, 16f / 9f },
        { DeviceType.APPLE_IPHONE_PORTRAIT, 16f / 9f },
        { DeviceType.APPLE_IPHONE_X_LANDSCAPE, 2436f / 1125f },
        { DeviceType.APPLE_IPHONE_X_PORTRAIT, 2436f / 1125f },
        { DeviceType.APPLE_IPHONE_XR_LANDSCAPE, 1792f / 828f },
        { DeviceType.APPLE_IPHONE_XR_PORTRAIT, 1792f / 828f },
        { DeviceType.APPLE_IPAD_11_LANDSCAPE, 2388f / 1668f },
        { DeviceType.APPLE_IPAD_11_PORTRAIT, 2388f / 1668f },
        { DeviceType.ANDROID_3_2, 3f / 2f },
        { DeviceType.ANDROID_8_5, 8f / 5f },
        { DeviceType.ANDROID_5_3, 5f / 3f },
        { DeviceType.ANDROID_16_10, 16f / 10f },
    };

    internal static float GetThinness(DeviceType type)
    {
        float thinness;
        if (_thinnesses.TryGetValue(type, out thinness)) return thinness;
        Debug.LogError("DEVICE: No known shape for " + type + ".");
        return 0f;
    }

    public static DeviceInfo GetInfo(bool debug = true)
    {
        float longSide = Mathf.Max(Screen.width, Screen.height);
        float shortSide = Mathf.Min(Screen.width, Screen.height);
        float thinness = shortSide > 0 ? longSide / shortSide : 1f;
        bool portrait = Screen.height > Screen.width;

        DeviceType found = DeviceType.UNKNOWN;
        float bestDifference = Tolerance;
        foreach (var kvp in _thinnesses)
        {
            string name = kvp.Key.ToString();
            // Android shapes carry no orientation; Apple ones must match the screen's.
            if (name.StartsWith("APPLE") && name.EndsWith("PORTRAIT") != portrait) continue;
            float difference = Mathf.Abs(kvp.Value - thinness);
            if (difference < bestDifference)
            {
                bestDifference = difference;
                found = kvp.Key;
            }
        }

        DeviceInfo info = new DeviceInfo(found, thinness);
        if (debug)
        {
            Debug.Log("DEVICE: Screen " + Screen.width + "x" + Screen.height + " has thinness " + thinness + ", so device is " + found + ".");
        }
        return info;
    }
}
