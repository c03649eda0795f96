/// <summary>
/// A batch of inputs sent at tick TickId, newest first.
/// </summary>
public class TickInputs
{
    public uint TickId;
    public TickInput[] Inputs;
}
