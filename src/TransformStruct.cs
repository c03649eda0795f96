using UnityEngine;

/// <summary>
/// A position and rotation passed by value, e.g. where an impact happened.
/// </summary>
public struct TransformStruct
{
    public Vector3 Position;
    public Quaternion Rotation;
}
