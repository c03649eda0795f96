/// <summary>
/// Ball ids carry their PreSpawnBallType in the top three bits, above a five-bit index.
/// </summary>
public static class BallIdGenerator
{
    private const int TypeShift = 5;

    public static PreSpawnBallType GetBallType(byte ballId)
    {
        return (PreSpawnBallType)(ballId >> TypeShift);
    }
}
