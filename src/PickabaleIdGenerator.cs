/// <summary>
/// Pickable ids carry their PickabaleType in the top three bits, above a five-bit index.
/// </summary>
public static class PickabaleIdGenerator
{
    private const int TypeShift = 5;

    public static PickabaleType GetType(byte pickableId)
    {
        return (PickabaleType)(pickableId >> TypeShift);
    }
}
