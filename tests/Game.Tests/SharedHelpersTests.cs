using MoonRider;
using UnityEngine;
using Xunit;

// First-commit code that rests on the shared helpers (DB's typed prefs, on TypeUtils, are in
// ServicesTests): the signature pixel code (KT.BigInteger) and MoonRider's gap scaling (MinMax copies).
public class SharedHelpersTests
{
    public SharedHelpersTests()
    {
        Engine.Reset();
    }

    [Fact]
    public void SignatureBoolsSurviveEncodeAndDecode()
    {
        bool[] bools = new bool[19 * 18];
        bools[5] = true;
        bools[200] = true;
        bools[bools.Length - 1] = true;

        string hash = Crypto.EncodeBools(bools);

        Assert.Equal(bools, Crypto.DecodeBools(hash, bools.Length));
        Assert.Equal(new bool[8], Crypto.DecodeBools(Crypto.EncodeBools(new bool[8]), 8));
    }

    [Fact]
    public void MoonRiderGapsScaleFromTheOriginalEveryTime()
    {
        MRObject obj = new MRObject();
        obj._name = MRObjectType.HOUSE;
        obj._randomDistance = new MinMax(10f, 20f);
        obj.Init(5f, new GameObject("Camera").transform);

        obj.ChangeIntensity(0.5f);
        obj.ChangeIntensity(0.5f);
        Assert.Equal(5f, obj._randomDistance._min);
        Assert.Equal(10f, obj._randomDistance._max);

        obj.ChangeIntensity(0f);
        Assert.Equal(10f, obj._randomDistance._min);
        Assert.Equal(20f, obj._randomDistance._max);
    }
}
