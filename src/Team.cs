/// <summary>
/// A player's team; the value is the team id of TeamSetupData, None when teams are not played.
/// </summary>
public enum Team
{
    None = 0,
    TEAM1 = 1,
    TEAM2 = 2,
    NEUTRAL = 3
}
