/// <summary>
/// A player of the match: its id, the local input id driving it, its name, and whether a bot
/// plays it from the start or in place of a player who left.
/// </summary>
public class PlayerMatchInfo
{
    public byte PlayerId;
    public int InputId;
    public string Name;
    public bool isBot;
    public bool isReplacementBot;
}
