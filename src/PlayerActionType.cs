/// <summary>
/// Kind of action sent with IServiceGameListenerClient.PlayerActionType.
/// </summary>
public enum PlayerActionType
{
    Combo,
    Ability
}
