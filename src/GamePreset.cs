/// <summary>
/// Default is the zero value, so only a preset set to Competition reads as one.
/// </summary>
public enum GamePreset
{
    Default,
    Competition
}
