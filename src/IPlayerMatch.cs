/// <summary>
/// A player of the match as the views see it.
/// </summary>
public interface IPlayerMatch
{
    byte PlayerId { get; }
    string Name { get; }
    PlayerInput PlayerInput { get; }
    PlayerSetupData SetupData { get; }
    Team Team { get; }
    bool IsAlive { get; set; }
}
