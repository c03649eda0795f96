// Stand-in for the game server: typed lines that put balls and the players' kick states into the snapshots it sends each tick.
using System;
using System.Globalization;
using UnityEngine;

namespace GameServer
{
    public static class BallLines
    {
        public const string Usage = "ball <id> <x,y,z> [SpeedState] [owner] [vx,vy,vz] | ball <id> - | kick <player> <KickStateValues> [Player|Ball <target id> [<x,y> [hole]]]";

        // "ball 33 0,0,2 RAPID 0": ball 33 (its type in the top 3 bits) at (0,0,2), moving fast, owned by player 0;
        // "ball 33 -" takes it out. "kick 0 Unlocked Ball 33 0,1 1": player 0 aims at ball 33 along (0,1), at a hole.
        // Returns false for any other line (a listener event).
        public static bool Run(string line, ServerCore server)
        {
            string[] words = (line ?? "").ToLowerInvariant().Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0 || words[0] != "ball" && words[0] != "kick")
            {
                return false;
            }
            try
            {
                byte id = byte.Parse(words[1], CultureInfo.InvariantCulture);
                if (words[0] == "ball" && words[2] == "-")
                {
                    server.Balls.Remove(id);
                }
                else if (words[0] == "ball")
                {
                    server.Balls[id] = new BallItemState
                    {
                        Position = (Vector3)TypedLine.Parse(words[2], typeof(Vector3), server),
                        Rotation = Quaternion.identity,
                        LocalScale = Vector3.one,
                        SpeedState = (byte)(words.Length > 3 ? (SpeedState)Enum.Parse(typeof(SpeedState), words[3], true) : SpeedState.IDLE),
                        Owner = words.Length > 4 ? byte.Parse(words[4], CultureInfo.InvariantCulture) : (byte)255,
                        Velocity = words.Length > 5 ? (Vector3)TypedLine.Parse(words[5], typeof(Vector3), server) : Vector3.zero
                    };
                }
                else
                {
                    PlayerItemState state = server.Players[id];
                    string[] direction = words.Length > 5 ? words[5].Split(',') : new[] { "0", "1" };
                    state.PlayerKickState = new PlayerKickState
                    {
                        KickState = (byte)(KickStateValues)Enum.Parse(typeof(KickStateValues), words[2], true),
                        TargetBallType = words.Length > 3 ? (byte)(ComponentType)Enum.Parse(typeof(ComponentType), words[3], true) : (byte)0,
                        TargetBallId = words.Length > 4 ? byte.Parse(words[4], CultureInfo.InvariantCulture) : (byte)0,
                        Direction = new Vector2(float.Parse(direction[0], CultureInfo.InvariantCulture), float.Parse(direction[1], CultureInfo.InvariantCulture)),
                        HitHole = words.Length > 6 && (bool)TypedLine.Parse(words[6], typeof(bool), server)
                    };
                    server.Players[id] = state;
                }
            }
            catch (Exception e)
            {
                throw new FormatException("Usage: " + Usage + " (" + e.Message + ")");
            }
            return true;
        }
    }
}
