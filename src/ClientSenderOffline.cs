/*
 * Forwards client calls straight to a level manager fetched once from the client holder singleton,
 * so offline play skips the network; the batched input overload does nothing.
 */
using LiteNetLib;
using UnityEngine;

public class ClientSenderOffline : IServiceGameClient
{
    ILevelManager server;
    public ClientSenderOffline()
    {
       server = SingletonMB<ClientGSHolder>.Instance.GetServer();
    }
    public void PlayerJoined()
    {
        server.PlayerJoined();
    }

    public void TimeSyncRequest(uint timeMs)
    {
        server.TimeSyncRequest(timeMs);
    }

    public void SendInputs(uint tickId, byte playerId, TickInput tickInput, uint lastStateReceivedId)
    {
        server.SendInputs(tickId, playerId, tickInput, lastStateReceivedId);
    }

    public void SendInputs(uint tickId, TickInput[] tickInputs)
    {
    }
}
