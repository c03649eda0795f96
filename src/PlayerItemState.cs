using UnityEngine;

/// <summary>
/// A player in a snapshot. PlayerState and SpeedState hold the enum values; Effects is a mask
/// whose bit n is the PlayerEffect of value n.
/// </summary>
public struct PlayerItemState
{
    public byte PlayerState;
    public byte SpeedState;
    public PlayerKickState PlayerKickState;
    public Vector3 Position;
    public Quaternion Rotation;
    public Vector3 LocalScale;
    public Vector3 Velocity;
    public bool IsAlive;
    public byte Effects;
}
