// The start (the engine's part): one run of the level: frames, typed lines (players' devices, the server stand-in) and a print of what changed.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using FMODUnity;
using GameServer;
using Rewired;
using TMPro;
using UnityEngine;

namespace Example
{
    public class Session
    {
        /// <summary>
        /// Taken from whichever of Offline or Online the constructor built, so callers reach the
        /// server without checking the mode.
        /// </summary>
        public readonly ServerCore Server;
        public readonly OfflineServer Offline;
        public readonly OnlineServer Online;
        public bool Quit { get; private set; }

        private readonly TextWriter output;
        /// <summary>
        /// Last value printed per label; Show writes a label only when its value differs, so a
        /// frame with no change prints nothing.
        /// </summary>
        private readonly Dictionary<string, string> printed = new Dictionary<string, string>();
        /// <summary>
        /// Stays null until a LevelManagerClient with a Listener appears; until then Print skips
        /// the level's state and players.
        /// </summary>
        private LevelManagerClient level;
        /// <summary>
        /// Read positions in RuntimeManager.Played and Engine.Exceptions: entries before them have
        /// already been printed.
        /// </summary>
        private int sounds;
        private int exceptions;
        /// <summary>
        /// Last text printed per component; a text seen for the first time prints only when it is
        /// not empty.
        /// </summary>
        private readonly Dictionary<TextMeshProUGUI, string> texts = new Dictionary<TextMeshProUGUI, string>();
        /// <summary>
        /// Descriptions of engine exceptions already printed, so a throw repeated every frame from
        /// one place prints once.
        /// </summary>
        private readonly HashSet<string> thrown = new HashSet<string>();

        public const string Help = "Type: <player> move <x> <y> | <player> kick|roll|third|a|b | pause | click <button> | server <ListenerEvent> <args...> | quit";

        // Builds the level (offline: two local players and the in-process server; online: player 1 local, the others remote).
        public Session(TextWriter output, bool online = false, int players = 2)
        {
            // A null writer becomes TextWriter.Null so every WriteLine below runs without a check.
            this.output = output ?? TextWriter.Null;
            if (online)
            {
                Online = Level.BuildOnline(players);
                Server = Online.Core;
            }
            else
            {
                Offline = Level.BuildOffline(players);
                Server = Offline.Core;
            }
        }

        public void Frame(float deltaTime)
        {
            Engine.Frame(deltaTime);
            LevelManagerClient current = LevelManagerClient.Instance;
            // A new instance is adopted only once its Listener is set, so Print never reads a
            // level that is not wired yet.
            if (current != level && current != null && current.Listener != null)
            {
                level = current;
            }
            // Printing after the engine step shows this frame's results.
            Print();
        }

        public void Run(string line)
        {
            // A null separator splits on whitespace and RemoveEmptyEntries drops the gaps, so "1
            // move 0 1" gives four words.
            string[] words = (line ?? "").Trim().Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
            try
            {
                if (words.Length == 0)
                {
                    return;
                }
                if (words[0] == "quit")
                {
                    Quit = true;
                }
                else if (words[0] == "pause")
                {
                    Tap(0, "Pause");
                }
                else if (words[0] == "click" && words.Length == 2)
                {
                    End.Click(words[1]);
                }
                else if (words[0] == "server")
                {
                    // The words after "server" are rejoined with single spaces and sent as one
                    // line.
                    Server.Send(string.Join(" ", words.Skip(1)));
                }
                else if (int.TryParse(words[0], out int n) && words.Length > 1)
                {
                    Device(n - 1, words);
                }
                else
                {
                    output.WriteLine(Help);
                }
            }
            catch (FormatException e)
            {
                output.WriteLine(e.Message);
            }
            catch (Exception e)
            {
                // What the level's code threw while handling a typed event (between frames, out of the engine's reach).
                output.WriteLine("exception: " + Describe(e));
            }
        }

        // A player's device: its Rewired player (offline, or the local player online); a remote player's input goes
        // straight to the server stand-in, as its own machine would send it.
        private void Device(int index, string[] words)
        {
            List<PlayerMatchInfo> players = MatchInfoHolder.Instance.GetMatchInfo().PlayersInfos;
            // For example, with two players "3 kick" gives index 2 and is rejected here.
            if (index < 0 || index >= players.Count)
            {
                throw new FormatException("Players are 1 to " + players.Count + ".");
            }
            PlayerMatchInfo info = players[index];
            // Offline every player is local; online, only the player whose PlayerId is
            // LocalPeerId.
            bool remote = Online != null && info.PlayerId != Online.LocalPeerId;
            if (words[1] == "move" && words.Length == 4)
            {
                // Invariant culture makes "0.5" parse with a dot whatever the machine's locale.
                float x = float.Parse(words[2], NumberStyles.Float, CultureInfo.InvariantCulture);
                float y = float.Parse(words[3], NumberStyles.Float, CultureInfo.InvariantCulture);
                if (remote)
                {
                    // A remote move becomes that player's tick input on the server; its Rewired
                    // axes are not touched.
                    Server.SetInput(info.PlayerId, new TickInput { Move = new Vector2(x, y) });
                    return;
                }
                ReInput.players.GetPlayer(info.InputId).SetAxis("Move Horizontal", x);
                ReInput.players.GetPlayer(info.InputId).SetAxis("Move Vertical", y);
                return;
            }
            // A device button stands for the actions it is bound to (A also joins, on the podium).
            string[] actions = words[1] == "kick" ? new[] { "Player Kick" } : words[1] == "roll" ? new[] { "Player Roll" } : words[1] == "third" ? new[] { "3rdOption" }
                : words[1] == "a" ? new[] { "ButtonA", "JoinGame" } : words[1] == "b" ? new[] { "ButtonB" } : null;
            if (actions == null)
            {
                output.WriteLine(Help);
            }
            // An unknown word taps nothing after the help line; for a remote player the buttons
            // are not tapped either, so only moves reach the server for it.
            foreach (string action in remote || actions == null ? new string[0] : actions)
            {
                Tap(info.InputId, action);
            }
        }

        // Press and release between two frames: the next frame sees one frame held.
        private static void Tap(int inputId, string action)
        {
            ReInput.players.GetPlayer(inputId).SetButton(action, true);
            ReInput.players.GetPlayer(inputId).SetButton(action, false);
        }

        // Prints what changed since the last print: state, players, HUD texts, sounds played, exceptions thrown (each place once).
        public void Print()
        {
            Show("scene", UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
            // Shown only once a round has advanced, so runs without one print no line for it.
            if (Server.NextRoundCount > 0)
            {
                Show("server SetRoomState_NextRound calls", Server.NextRoundCount.ToString());
            }
            if (level)
            {
                Show("state", level.State.Value.ToString());
                foreach (PlayerItemClient item in level.PlayersItem)
                {
                    if (item)
                    {
                        Vector3 p = item.transform.position;
                        // Shown means active, with a model that exists and is itself active;
                        // coordinates round to whole units, e.g. (1.6, 0, -2.4) prints "at (2, 0,
                        // -2)".
                        bool shown = item.gameObject.activeInHierarchy && item.model && item.model.activeSelf;
                        Show(item.name, shown ? string.Format(CultureInfo.InvariantCulture, "at ({0}, {1}, {2})", (int)Mathf.Round(p.x), (int)Mathf.Round(p.y), (int)Mathf.Round(p.z)) : "hidden");
                    }
                }
                Match.Print(level, Show);
                foreach (KeyValuePair<string, string> prop in ArenaProps.States())
                {
                    Show(prop.Key, prop.Value);
                }
            }
            Hud.Print(Show);
            PlayerPodium[] podium = UnityEngine.Object.FindObjectsOfType<PlayerPodium>();
            if (podium.Length > 0)
            {
                Show("podium", podium.Length + " players placed");
            }
            foreach (TextMeshProUGUI text in UnityEngine.Object.FindObjectsOfType<TextMeshProUGUI>())
            {
                // A known text prints when it changed; a new one only when not empty.
                if (texts.TryGetValue(text, out string before) ? before != text.text : text.text != "")
                {
                    texts[text] = text.text;
                    output.WriteLine("text " + (text.transform.parent ? text.transform.parent.name + "/" : "") + text.name + ": \"" + text.text + "\"");
                }
            }
            End.Print(Show);
            for (; sounds < RuntimeManager.Played.Count; sounds++)
            {
                output.WriteLine("sound: " + RuntimeManager.Played[sounds]);
            }
            for (; exceptions < Engine.Exceptions.Count; exceptions++)
            {
                Exception e = Engine.Exceptions[exceptions];
                // Add is false for a description already printed, which skips the line.
                if (thrown.Add(Describe(e)))
                {
                    output.WriteLine("exception: " + Describe(e));
                }
            }
        }

        private static string Describe(Exception e)
        {
            // Type name, message and the first stack-trace line containing " in " (a frame with
            // file information), trimmed; without such a line only the type and message remain.
            return e.GetType().Name + ": " + e.Message + " " + ((e.StackTrace ?? "").Split('\n').FirstOrDefault(l => l.Contains(" in ")) ?? "").Trim();
        }

        private void Show(string what, string value)
        {
            // A label's first value always prints; later ones only when they differ.
            if (!printed.TryGetValue(what, out string before) || before != value)
            {
                printed[what] = value;
                output.WriteLine(what + ": " + value);
            }
        }
    }
}
