using System.Collections.Generic;

/// <summary>
/// The scene to play next, how to load it, the mode id and the players.
/// </summary>
public class MatchInfoData
{
    public string SceneName;
    public LoadingSceneMode LoadingSceneMode;
    public int ModeId;
    public List<PlayerMatchInfo> PlayersInfos = new List<PlayerMatchInfo>();
}
