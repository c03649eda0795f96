/// <summary>
/// The packets the client sends to a remote game server.
/// </summary>
public static class GSPackets
{
    public class GS_PlayerJoined
    {
    }

    public class GS_StartRequested
    {
    }

    public class GS_TimeSyncRequest
    {
        public uint TimeMs { get; set; }
    }

    public class GS_SendInputs
    {
        public TickInputs TickInputs { get; set; }
    }
}
