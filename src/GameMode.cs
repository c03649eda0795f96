/// <summary>
/// How a mode counts: POINTS adds up, Negative counts down.
/// </summary>
public enum GameMode
{
    POINTS,
    Negative
}
