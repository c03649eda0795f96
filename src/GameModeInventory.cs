using System.Collections.Generic;

/// <summary>
/// Every multiplayer mode, indexed by mode id.
/// </summary>
public class GameModeInventory : SingletonMB<GameModeInventory>
{
    public List<MultiplayerModeData> MultiplayerModes = new List<MultiplayerModeData>();

    protected override void Initialize()
    {
        DontDestroyOnLoad(gameObject);
    }
}
