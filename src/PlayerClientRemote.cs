/// <summary>
/// Player fed by the network; it has no input of its own.
/// </summary>
public class PlayerClientRemote : PlayerClient
{
    public PlayerClientRemote(LevelManagerClient manager, byte playerId, string playerName, PlayerSetupData playerSetupData) : base(manager, playerId, playerName, playerSetupData)
    {
    }
}
