// Stand-in for the game server: a typed line that sets what the next snapshots carry for one player, as the server's own rules would.
using System;
using System.Globalization;
using UnityEngine;

namespace GameServer
{
    public static class PlayerLine
    {
        public const string Usage = "player <id> [PlayerState=<name>] [SpeedState=<name>] [Effects=<name,name>|-] [IsAlive=0|1]";

        // "player 0 PlayerState=Charge Effects=Freeze,Burn": false when the line is not a player line.
        public static bool Apply(string line, ServerCore server)
        {
            string[] words = (line ?? "").Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0 || !string.Equals(words[0], "player", StringComparison.OrdinalIgnoreCase))
            {
                return false;
            }
            if (words.Length < 3 || !byte.TryParse(words[1], NumberStyles.Integer, CultureInfo.InvariantCulture, out byte id) || !server.Players.TryGetValue(id, out PlayerItemState state))
            {
                throw new FormatException("Usage: " + Usage + " (once the player is spawned)");
            }
            for (int i = 2; i < words.Length; i++)
            {
                string[] pair = words[i].Split('=');
                if (pair.Length != 2)
                {
                    throw new FormatException("Usage: " + Usage);
                }
                switch (pair[0].ToLowerInvariant())
                {
                    case "playerstate":
                        state.PlayerState = (byte)(PlayerState)Enum.Parse(typeof(PlayerState), pair[1], true);
                        break;
                    case "speedstate":
                        state.SpeedState = (byte)(SpeedState)Enum.Parse(typeof(SpeedState), pair[1], true);
                        break;
                    case "effects":
                        state.Effects = 0;
                        foreach (PlayerEffect effect in (PlayerEffect[])TypedLine.Parse(pair[1], typeof(PlayerEffect[]), server))
                        {
                            state.Effects |= (byte)(1 << (int)effect);
                        }
                        break;
                    case "isalive":
                        state.IsAlive = (bool)TypedLine.Parse(pair[1], typeof(bool), server);
                        break;
                    default:
                        throw new FormatException("Usage: " + Usage);
                }
            }
            server.Players[id] = state;
            return true;
        }
    }
}
