 /// <summary>
 /// Base for a local player. It creates its input from a device id and polls that input once per
 /// frame in UpdateFrame.
 /// </summary>
 public abstract class PlayerClientLocal : PlayerClient
{
    public PlayerClientLocal(LevelManagerClient manager, byte playerId, string playerName, PlayerSetupData playerSetupData, int inputId) : base(manager, playerId, playerName, playerSetupData)
    {
        PlayerInput = new PlayerInput(inputId);
    }

    public override void UpdateFrame()
    {
        PlayerInput.Update();
    }
}
