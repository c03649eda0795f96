using UnityEngine;

/// <summary>
/// A ball in a snapshot; SpeedState holds the enum value and Owner the id of the player owning it.
/// </summary>
public struct BallItemState
{
    public Vector3 Position;
    public Quaternion Rotation;
    public Vector3 LocalScale;
    public Vector3 Velocity;
    public byte SpeedState;
    public byte Owner;
}
