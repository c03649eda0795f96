/// <summary>
/// The values index the medal digits saved per mode: Easy 0, Medium 1, Bozo 2.
/// </summary>
public enum BotLevel
{
    Easy = 0,
    Medium = 1,
    Bozo = 2
}
