// Stand-in for Rewired's ReInput: on-demand players (GetPlayer(n) is a stable player n), playerCount, configuration flags; state is cleared on Engine.OnReset.
using System.Collections.Generic;
using UnityEngine;

namespace Rewired
{
    public static class ReInput
    {
        public const int DefaultPlayerCount = 4;

        public static readonly PlayerHelper players = new PlayerHelper();
        public static readonly ConfigHelper configuration = new ConfigHelper();

        static ReInput()
        {
            Engine.OnReset += () =>
            {
                players.Clear();
                configuration.autoAssignJoysticks = true;
                configuration.assignJoysticksToPlayingPlayersOnly = false;
            };
        }

        /// <summary>
        /// Always true in this stub, whereas Rewired reports false until its input manager has
        /// initialized.
        /// </summary>
        public static bool isReady => true;

        public class PlayerHelper
        {
            private readonly List<Player> all = new List<Player>();
            private int configuredCount = DefaultPlayerCount;
            private InputRunner runner;

            public int playerCount => Mathf.Max(configuredCount, all.Count);

            public IList<Player> Players
            {
                get
                {
                    for (int i = 0; i < playerCount; i++)
                    {
                        GetPlayer(i);
                    }
                    return all.AsReadOnly();
                }
            }

            public IList<Player> AllPlayers => Players;

            /// <summary>
            /// Here any non-negative id creates players up to it on demand, whereas Rewired's
            /// players are fixed by its configuration and an unknown id gives no player.
            /// </summary>
            public Player GetPlayer(int playerId)
            {
                if (playerId < 0)
                {
                    return null;
                }
                if (!runner)
                {
                    GameObject host = new GameObject("Rewired Input Runner");
                    Object.DontDestroyOnLoad(host);
                    runner = host.AddComponent<InputRunner>();
                }
                while (all.Count <= playerId)
                {
                    all.Add(new Player(all.Count));
                }
                return all[playerId];
            }

            public void SetPlayerCount(int count)
            {
                configuredCount = count;
            }

            internal void Clear()
            {
                all.Clear();
                configuredCount = DefaultPlayerCount;
                runner = null;
            }

            internal void SampleAll()
            {
                foreach (Player player in all)
                {
                    player.Sample();
                }
            }
        }

        public class ConfigHelper
        {
            public bool autoAssignJoysticks = true;
            public bool assignJoysticksToPlayingPlayersOnly = false;
        }
    }

    public class InputRunner : MonoBehaviour
    {
        private void Update()
        {
            ReInput.players.SampleAll();
        }
    }
}
