/// <summary>
/// Three kinds of score update event, numbered 0 to 2 in order.
/// </summary>
public enum UpdateScoreEventType
{
    EndRound,
    RoundCalcul,
    SteamLoad
}
