using LiteNetLib;

/// <summary>
/// The connection to a remote game server: packets go out with Send, and Update delivers what
/// came in to the listener.
/// </summary>
public interface IClientGS
{
    void SetServiceGameListenerClient(IServiceGameListenerClient listener);
    byte GetLocalPeerId();
    void Update();
    void Send<T>(T packet, DeliveryMethod deliveryMethod) where T : class, new();
}
