/// <summary>
/// What the client sends to the game server.
/// </summary>
public interface IServiceGameClient
{
    void PlayerJoined();
    void TimeSyncRequest(uint timeMs);
    void SendInputs(uint tickId, byte playerId, TickInput tickInput, uint lastStateReceivedId);
    void SendInputs(uint tickId, TickInput[] tickInputs);
}
