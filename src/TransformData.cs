using UnityEngine;

/// <summary>
/// A saved pose: world position and rotation, and local scale (the name callers pass is not kept).
/// </summary>
public class TransformData
{
    public Vector3 _position;
    public Quaternion _rotation;
    public Vector3 _scale;

    public TransformData(Vector3 position, Quaternion rotation, Vector3 scale, string name)
    {
        _position = position;
        _rotation = rotation;
        _scale = scale;
    }
}
