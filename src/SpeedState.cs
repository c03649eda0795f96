/// <summary>
/// A player's or ball's speed tier, sent by the server; the resting tier has three names.
/// </summary>
public enum SpeedState
{
    NOT_RAPID,
    MID,
    HIGH,
    MID_RAPID,
    RAPID,
    Maximum,
    Rolling,
    Stun,
    Recovering,

    IDLE = NOT_RAPID,
    None = NOT_RAPID
}
