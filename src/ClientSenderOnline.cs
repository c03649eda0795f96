/*
 * Wraps each client request in a game server packet and sends it through the injected client
 * connection. Join, start and time sync requests go reliable and ordered, while batched tick
 * inputs go unreliable; the single-input overload sends nothing.
 */
using LiteNetLib;

public class ClientSenderOnline : IServiceGameClient
{
    IClientGS clientGS;

    public ClientSenderOnline(IClientGS clientGS)
    {
        this.clientGS = clientGS;
    }

    public void PlayerJoined()
    {
        GSPackets.GS_PlayerJoined packet = new GSPackets.GS_PlayerJoined();
        clientGS.Send(packet, DeliveryMethod.ReliableOrdered);
    }
    public void RequestStart()
    {
        GSPackets.GS_StartRequested packet = new GSPackets.GS_StartRequested();
        clientGS.Send(packet, DeliveryMethod.ReliableOrdered);
    }

    public void TimeSyncRequest(uint timeMs)
    {
        GSPackets.GS_TimeSyncRequest packet = new GSPackets.GS_TimeSyncRequest();
        packet.TimeMs = timeMs;
        clientGS.Send(packet, DeliveryMethod.ReliableOrdered);
    }
    public void SendInputs(uint tickId, byte playerId, TickInput tickInput, uint lastStateReceivedId)
    {

    }
    /// <summary>
    /// The array must hold at least one element, as its first entry is read before sending; it goes
    /// out as-is inside a TickInputs wrapper stamped with the tick id.
    /// </summary>
    public void SendInputs(uint tickId, TickInput[] tickInputs)
    {
        if (tickInputs[0].ThirdDown)
        {
            UnityEngine.Debug.Log("CC");
        }
        GSPackets.GS_SendInputs packet = new GSPackets.GS_SendInputs();
        packet.TickInputs = new TickInputs();
        packet.TickInputs.TickId = tickId;
        packet.TickInputs.Inputs = tickInputs;

        // Unreliable delivery means a lost input packet is not resent.
        clientGS.Send(packet, DeliveryMethod.Unreliable);
    }
}
