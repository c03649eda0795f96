/// <summary>
/// The fixed tick shared with the server: one tick every TickRateMs milliseconds, TickRate in
/// seconds.
/// </summary>
public static class TimeData
{
    public const uint TickRateMs = 20;
    public const float TickRate = TickRateMs / 1000f;
}
