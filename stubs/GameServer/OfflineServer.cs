// Stand-in for the game server: the one run in the client's process (offline), the ILevelManager that ClientGSHolder hands out; it answers through the level's listener and ticks with the engine's frames.
using UnityEngine;

namespace GameServer
{
    public class OfflineServer : ILevelManager
    {
        public readonly ServerCore Core;
        private ServerRunner runner;

        public OfflineServer()
        {
            Core = new ServerCore(() => LevelManagerClient.Instance != null ? LevelManagerClient.Instance.Listener : null, false);
        }

        // What the host calls once the level is loaded (offline, the level never sends PlayerJoined itself).
        public void Start()
        {
            if (!runner)
            {
                GameObject go = new GameObject("GameServer");
                Object.DontDestroyOnLoad(go);
                runner = go.AddComponent<ServerRunner>();
            }
            runner.Core = Core;
            Core.Open();
        }

        public void PlayerJoined()
        {
            Start();
        }

        public void TimeSyncRequest(uint timeMs)
        {
            Core.TimeSyncRequest(timeMs);
        }

        public void SendInputs(uint tickId, byte playerId, TickInput tickInput, uint lastStateReceivedId)
        {
            Core.SetInput(playerId, tickInput);
        }

        public void SetRoomState_NextRound()
        {
            Core.NextRoundCount++;
        }
    }

    public class ServerRunner : MonoBehaviour
    {
        public ServerCore Core;

        private void Update()
        {
            Core?.Step();
            Core?.Flush();
        }
    }
}
