using UnityEngine;

/// <summary>
/// One player's input for one tick: the move stick and the buttons held (or pressed since the
/// previous tick).
/// </summary>
public struct TickInput
{
    public Vector2 Move;
    public bool KickDown;
    public bool RollDown;
    public bool ThirdDown;
}
