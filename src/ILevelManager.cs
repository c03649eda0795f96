/// <summary>
/// The game server run in this process (offline play, or the host), called directly.
/// </summary>
public interface ILevelManager
{
    void PlayerJoined();
    void TimeSyncRequest(uint timeMs);
    void SendInputs(uint tickId, byte playerId, TickInput tickInput, uint lastStateReceivedId);
    void SetRoomState_NextRound();
}
