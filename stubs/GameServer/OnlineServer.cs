// Stand-in for the game server: the connection to a remote one (online), the IClientGS that answers the packets ClientSenderOnline sends and delivers its answers in Update().
using LiteNetLib;

namespace GameServer
{
    public class OnlineServer : IClientGS
    {
        public readonly ServerCore Core;
        public byte LocalPeerId;
        private IServiceGameListenerClient listener;

        public OnlineServer(byte localPeerId)
        {
            LocalPeerId = localPeerId;
            Core = new ServerCore(() => listener, true);
        }

        public void SetServiceGameListenerClient(IServiceGameListenerClient listener)
        {
            this.listener = listener;
        }

        public byte GetLocalPeerId()
        {
            return LocalPeerId;
        }

        public void Update()
        {
            Core.Step();
            Core.Flush();
        }

        public void Send<T>(T packet, DeliveryMethod deliveryMethod) where T : class, new()
        {
            switch (packet)
            {
                case GSPackets.GS_PlayerJoined _:
                    Core.Open();
                    break;
                case GSPackets.GS_TimeSyncRequest request:
                    Core.TimeSyncRequest(request.TimeMs);
                    break;
                case GSPackets.GS_SendInputs inputs when inputs.TickInputs?.Inputs?.Length > 0:
                    Core.SetInput(LocalPeerId, inputs.TickInputs.Inputs[0]);
                    break;
            }
        }
    }
}
