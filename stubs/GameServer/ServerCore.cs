// Stand-in for the game server: the match it runs for the client (opening states, each player's last input, a snapshot each tick, typed events), shared by the offline and online doors.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace GameServer
{
    public class ServerCore
    {
        public float Speed = 5f;
        public uint OpeningStepMs = 100;
        public List<Vector3> SpawnPositions = new List<Vector3> { new Vector3(-3f, 0f, 0f), new Vector3(3f, 0f, 0f), new Vector3(0f, 0f, 3f), new Vector3(0f, 0f, -3f) };
        public List<GameState> OpeningEnd = new List<GameState> { GameState.StartGame, GameState.GameOn };

        public readonly Dictionary<byte, TickInput> Inputs = new Dictionary<byte, TickInput>();
        public readonly Dictionary<byte, PlayerItemState> Players = new Dictionary<byte, PlayerItemState>();
        public readonly Dictionary<byte, BallItemState> Balls = new Dictionary<byte, BallItemState>();
        public readonly Dictionary<byte, PickableItemState> Pickables = new Dictionary<byte, PickableItemState>();
        public readonly List<string> Sent = new List<string>();
        // The match totals, sent as they are (this very object) with SteamLoad; a round's points are added to them.
        public readonly Dictionary<byte, int> Scores = new Dictionary<byte, int>();
        public int NextRoundCount;
        public int OpenCount;
        public bool Opened;
        public uint TickId;

        private readonly Func<IServiceGameListenerClient> listener;
        private readonly bool queued;
        private readonly Queue<Action<IServiceGameListenerClient>> outbox = new Queue<Action<IServiceGameListenerClient>>();
        private readonly List<Action> opening = new List<Action>();
        private uint openingStepAt;

        public ServerCore(Func<IServiceGameListenerClient> listener, bool queued)
        {
            this.listener = listener;
            this.queued = queued;
        }

        public uint ClockMs => (uint)Math.Round(Time.realtimeSinceStartup * 1000.0);

        // Starts the opening: InitLevel now, then one step every OpeningStepMs: the scores so far, SpawnClientPlayers,
        // the players spawned, then OpeningEnd.
        public void Open()
        {
            List<PlayerMatchInfo> infos = MatchInfoHolder.Instance.GetMatchInfo().PlayersInfos;
            OpenCount++;
            Players.Clear();
            Pickables.Clear();
            Balls.Clear();
            Opened = false;
            opening.Clear();
            opening.Add(() => Emit("UpdateState InitLevel", l => l.UpdateState(GameState.InitLevel)));
            opening.Add(() =>
            {
                infos.ForEach(p => Scores.TryAdd(p.PlayerId, 0));
                Emit("UpdateScore SteamLoad", l => l.UpdateScore(Scores, UpdateScoreEventType.SteamLoad));
            });
            opening.Add(() => Emit("UpdateState SpawnClientPlayers", l => l.UpdateState(GameState.SpawnClientPlayers)));
            opening.Add(() =>
            {
                for (int i = 0; i < infos.Count; i++)
                {
                    byte id = infos[i].PlayerId;
                    Vector3 position = SpawnPositions[i % SpawnPositions.Count];
                    Players[id] = new PlayerItemState { Position = position, Rotation = Quaternion.identity, LocalScale = Vector3.one, IsAlive = true };
                    Emit("SpawnPlayer " + id, l => l.SpawnPlayer(id, position));
                }
                Opened = true;
            });
            foreach (GameState state in OpeningEnd)
            {
                opening.Add(() => Emit("UpdateState " + state, l => l.UpdateState(state)));
            }
            openingStepAt = ClockMs;
            TickId = ClockMs / TimeData.TickRateMs;
            RunOpening();
        }

        public void TimeSyncRequest(uint clientTime)
        {
            uint serverTime = ClockMs;
            Emit("TimeSyncResponse", l => l.TimeSyncResponse(clientTime, serverTime));
        }

        public void SetInput(byte playerId, TickInput input)
        {
            Inputs[playerId] = input;
        }

        // Runs the ticks due by the clock: the opening steps, then each player moved by its stick and a snapshot.
        public void Step()
        {
            uint due = ClockMs / TimeData.TickRateMs;
            if (due > TickId + 50)
            {
                TickId = due - 50;
            }
            RunOpening();
            while (TickId < due)
            {
                TickId++;
                if (Opened)
                {
                    Tick();
                }
            }
        }

        // At most one step a call, so the level has a frame between steps (its assets load in between).
        private void RunOpening()
        {
            if (opening.Count > 0 && ClockMs >= openingStepAt)
            {
                Action step = opening[0];
                opening.RemoveAt(0);
                openingStepAt += OpeningStepMs;
                step();
            }
        }

        private void Tick()
        {
            if (listener() == null)
            {
                return;
            }
            GameSnapshot snapshot = new GameSnapshot { TickId = TickId };
            foreach (byte id in new List<byte>(Players.Keys))
            {
                PlayerItemState state = Players[id];
                Inputs.TryGetValue(id, out TickInput input);
                Vector3 velocity = new Vector3(input.Move.x, 0f, input.Move.y) * Speed;
                state.Position += velocity * TimeData.TickRate;
                state.Velocity = velocity;
                // A state set by a typed line (PlayerLine) stays until it is set back to Standing or Moving.
                if (state.PlayerState <= (byte)PlayerState.Moving)
                {
                    state.PlayerState = (byte)(velocity == Vector3.zero ? PlayerState.Standing : PlayerState.Moving);
                }
                if (velocity != Vector3.zero)
                {
                    state.Rotation = Quaternion.LookRotation(velocity);
                }
                Players[id] = state;
                snapshot.PlayersStates[id] = state;
            }
            snapshot.BallsStates = new Dictionary<byte, BallItemState>(Balls);
            snapshot.PickabalesStates = new Dictionary<byte, PickableItemState>(Pickables);
            Emit(null, l => l.SendGameState(snapshot));
        }

        // Sends a listener event typed as a line, e.g. "DralaLioEvent_AddScore 1 2" or "UpdateState StartGame".
        // "Pickable <id> <x,y,z>" puts one in each snapshot from now on; "-" as the position takes it out. "ball" and "kick"
        // lines (BallLines) and "player" lines (PlayerLine) set what the next snapshots carry instead.
        public void Send(string line)
        {
            if (PlayerLine.Apply(line, this) || BallLines.Run(line, this))
            {
                return;
            }
            string[] words = line.Trim().Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 3 && words[0].ToLowerInvariant() == "pickable")
            {
                byte id = byte.Parse(words[1]);
                Pickables.Remove(id);
                if (words[2] != "-")
                {
                    Pickables[id] = new PickableItemState { Position = (Vector3)TypedLine.Parse(words[2], typeof(Vector3), this), Rotation = Quaternion.identity };
                }
                return;
            }
            Emit(line.Trim(), TypedLine.ToCall(line, this));
        }

        // A round's points (UpdateScore RoundCalcul) go into the totals before they are sent.
        internal void AddRound(Dictionary<byte, int> points)
        {
            foreach (KeyValuePair<byte, int> p in points)
            {
                Scores[p.Key] = (Scores.TryGetValue(p.Key, out int total) ? total : 0) + p.Value;
            }
        }

        internal PlayerMatchInfo FindPlayer(byte id)
        {
            return MatchInfoHolder.Instance.GetMatchInfo().PlayersInfos.Find(p => p.PlayerId == id) ?? new PlayerMatchInfo { PlayerId = id, Name = "Player " + (id + 1) };
        }

        // Events wait in the outbox until there is a listener; queued (online) ones until Flush.
        private void Emit(string what, Action<IServiceGameListenerClient> e)
        {
            if (what != null)
            {
                Sent.Add(what);
            }
            outbox.Enqueue(e);
            if (!queued)
            {
                Flush();
            }
        }

        public void Flush()
        {
            IServiceGameListenerClient target = listener();
            while (target != null && outbox.Count > 0)
            {
                outbox.Dequeue()(target);
            }
        }
    }
}
