using System.Collections.Generic;

/// <summary>
/// Carries the match info from scene to scene, and the final order (player ids, first place
/// first) to the podium.
/// </summary>
public class MatchInfoHolder : SingletonMB<MatchInfoHolder>
{
    public byte[] FinalOrder;

    private readonly MatchInfoData matchInfo = new MatchInfoData();

    protected override void Initialize()
    {
        DontDestroyOnLoad(gameObject);
    }

    public MatchInfoData GetMatchInfo()
    {
        return matchInfo;
    }

    /// <summary>
    /// Updates the one match info in place, so a reference taken earlier sees the next scene.
    /// </summary>
    public void SetMatchInfo(string sceneName, LoadingSceneMode loadingSceneMode, List<PlayerMatchInfo> playersInfos, int modeId)
    {
        matchInfo.SceneName = sceneName;
        matchInfo.LoadingSceneMode = loadingSceneMode;
        matchInfo.PlayersInfos = playersInfos ?? new List<PlayerMatchInfo>();
        matchInfo.ModeId = modeId;
    }
}
