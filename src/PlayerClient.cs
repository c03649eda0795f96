/// <summary>
/// Holds one player's match data (id, name, setup, team, input and the spawned PlayerItem) and the
/// per-frame and per-tick hooks that subclasses extend. SetTeam needs PlayerItem to be set first,
/// because it passes the team to the item's skin. Tick runs the item with the fixed arguments 0 and
/// false. The null checks in Tick and SetPlayerItemState let both run before any item exists.
/// </summary>
public abstract class PlayerClient : IPlayerMatch
{
    public byte PlayerId { get; set; }
    public string Name { get; set; }
    public PlayerItemClient PlayerItem { get; set; }
    public PlayerInput PlayerInput { get; set; }
    public PlayerSetupData SetupData { get; set; }
    public Team Team { get; set; }
    public bool IsAlive { get; set; }

    public TickInput ThisTickInput { get; set; }

    public LevelManagerClient Manager { get; set; }

    public PlayerClient(LevelManagerClient manager, byte playerId, string playerName, PlayerSetupData playerSetupData)
    {
        Manager = manager;
        PlayerId = playerId;
        Name = playerName;
        SetupData = playerSetupData;
    }

    public void SetTeam(Team newTeam)
    {
        Team = newTeam;
        PlayerItem.playerSkin.Init(newTeam);
    }

    public virtual void UpdateFrame()
    {
    }

    public virtual void Tick(int PlayerId)
    {
        PlayerItem?.Tick(0, false);
    }

    public void SetPlayerItemState(PlayerItemState playerItemState)
    {
        PlayerItem?.SetState(playerItemState);
    }
}
