using UnityEngine;

/// <summary>
/// A saved pose: world position and rotation, local scale, and the name it came from.
/// </summary>
public class TransformData
{
    public Vector3 _position;
    public Quaternion _rotation;
    public Vector3 _scale;
    public string _name;

    public TransformData(Vector3 position, Quaternion rotation, Vector3 scale, string name)
    {
        _position = position;
        _rotation = rotation;
        _scale = scale;
        _name = name;
    }
}
