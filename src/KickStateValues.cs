/// <summary>
/// A player's kick state; Null (no kick) is the default. SHOOTING names the locked shot.
/// </summary>
public enum KickStateValues
{
    Null = 0,
    Available,
    Unlocked,
    Locked,
    Dashing,
    Interkick,

    SHOOTING = Locked
}
