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

        // Runs the server beside the level (its object lasts across scene loads); the level's PlayerJoined opens it.
        public void Start()
        {
            if (!runner)
            {
                GameObject go = new GameObject("GameServer");
                Object.DontDestroyOnLoad(go);
                runner = go.AddComponent<ServerRunner>();
            }
            runner.Core = Core;
        }

        // Taken on the server's next step, as a server running beside the level would (the level's Start is over by then).
        public void PlayerJoined()
        {
            Start();
            runner.Joined = true;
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
        public bool Joined;

        private void Update()
        {
            if (Joined)
            {
                Joined = false;
                Core?.Open();
            }
            Core?.Step();
            Core?.Flush();
        }
    }
}
