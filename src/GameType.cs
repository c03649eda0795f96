using UnityEngine;

/// <summary>
/// The match set up in the menus: its data, the mode played now and the mode the match started
/// with. It stays across scene loads.
/// </summary>
public class GameType : SingletonMB<GameType>
{
    public GameGeneralData gameGeneralData;
    public GamePhysicData gamePhysicData;
    public ModeData modeData;
    public MultiplayerModeData gameModeData;
    public MultiplayerModeData originalGameModeData;
    public bool isRandom;
    public bool singlePlayer;
    public BotLevel botLevel;

    protected override void Initialize()
    {
        DontDestroyOnLoad(gameObject);
    }

    /// <summary>
    /// Sets the mode played next; the first mode set is also kept as the original one.
    /// </summary>
    public void SetMutliplayerGameModeData(MultiplayerModeData data)
    {
        gameModeData = data;
        if (originalGameModeData == null)
        {
            originalGameModeData = data;
        }
    }
}
