using UnityEngine;

/// <summary>
/// A player's kick in a snapshot: its target (a ComponentType and an id), its KickStateValues,
/// the aim direction and whether that aim reaches a hole.
/// </summary>
public struct PlayerKickState
{
    public byte TargetBallType;
    public byte TargetBallId;
    public byte KickState;
    public Vector2 Direction;
    public bool HitHole;
}
