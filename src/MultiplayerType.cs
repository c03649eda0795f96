/// <summary>
/// Whether a mode pits single players or teams against each other.
/// </summary>
public enum MultiplayerType
{
    Individuals,
    Team
}
