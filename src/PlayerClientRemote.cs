/// <summary>
/// Player fed by the network; it has no device of its own (input id -1).
/// </summary>
public class PlayerClientRemote : PlayerClient
{
    public PlayerClientRemote(LevelManagerClient manager, byte playerId, string playerName, PlayerSetupData playerSetupData) : base(manager, playerId, playerName, playerSetupData)
    {
        PlayerInput = new PlayerInput(-1);
    }
}
