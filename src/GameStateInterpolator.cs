using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Holds the latest snapshots in tick order and gives the state at a render time between them.
/// </summary>
public class GameStateInterpolator
{
    private const int MaxStates = 64;

    private readonly List<GameSnapshot> states = new List<GameSnapshot>();

    /// <summary>
    /// Late snapshots are put in tick order; one with a tick already held replaces it.
    /// </summary>
    public void AddState(GameSnapshot snapshot)
    {
        if (snapshot == null)
        {
            return;
        }

        int index = states.Count;
        while (index > 0 && states[index - 1].TickId >= snapshot.TickId)
        {
            index--;
        }

        if (index < states.Count && states[index].TickId == snapshot.TickId)
        {
            states[index] = snapshot;
        }
        else
        {
            states.Insert(index, snapshot);
        }

        if (states.Count > MaxStates)
        {
            states.RemoveAt(0);
        }
    }

    /// <summary>
    /// The state at the newest tick's time minus delay (ms): positions and scales are lerped and
    /// rotations slerped between the two snapshots around it, the rest comes from the nearer one.
    /// Out of the held range it is the oldest or newest snapshot; before any, an empty one.
    /// </summary>
    public GameSnapshot Get(uint delay)
    {
        if (states.Count == 0)
        {
            return new GameSnapshot();
        }

        GameSnapshot newest = states[states.Count - 1];
        long renderTime = TimeOf(newest) - delay;
        if (delay == 0 || renderTime >= TimeOf(newest))
        {
            return newest;
        }
        if (renderTime <= TimeOf(states[0]))
        {
            return states[0];
        }

        int next = states.Count - 1;
        while (TimeOf(states[next - 1]) > renderTime)
        {
            next--;
        }

        GameSnapshot from = states[next - 1];
        GameSnapshot to = states[next];
        float t = (renderTime - TimeOf(from)) / (float)(TimeOf(to) - TimeOf(from));
        if (t <= 0f)
        {
            return from;
        }

        return new GameSnapshot
        {
            TickId = t < 0.5f ? from.TickId : to.TickId,
            PlayersStates = Blend(from.PlayersStates, to.PlayersStates, t, BlendPlayer),
            BallsStates = Blend(from.BallsStates, to.BallsStates, t, BlendBall),
            PickabalesStates = Blend(from.PickabalesStates, to.PickabalesStates, t, BlendPickable)
        };
    }

    /// <summary>
    /// The snapshot held for that tick, or null when it is not (or no longer) held.
    /// </summary>
    public GameSnapshot GetByTickId(uint tickId)
    {
        for (int i = states.Count - 1; i >= 0; i--)
        {
            if (states[i].TickId == tickId)
            {
                return states[i];
            }
        }
        return null;
    }

    private static long TimeOf(GameSnapshot snapshot)
    {
        return (long)snapshot.TickId * TimeData.TickRateMs;
    }

    /// <summary>
    /// Items of the nearer snapshot; those in both are blended.
    /// </summary>
    private static Dictionary<byte, TState> Blend<TState>(Dictionary<byte, TState> from, Dictionary<byte, TState> to,
        float t, Func<TState, TState, float, TState> blend)
    {
        Dictionary<byte, TState> nearest = t < 0.5f ? from : to;
        Dictionary<byte, TState> result = new Dictionary<byte, TState>(nearest.Count);
        foreach (KeyValuePair<byte, TState> item in nearest)
        {
            if (from.TryGetValue(item.Key, out TState a) && to.TryGetValue(item.Key, out TState b))
            {
                result[item.Key] = blend(a, b, t);
            }
            else
            {
                result[item.Key] = item.Value;
            }
        }
        return result;
    }

    private static PlayerItemState BlendPlayer(PlayerItemState a, PlayerItemState b, float t)
    {
        PlayerItemState state = t < 0.5f ? a : b;
        state.Position = Vector3.Lerp(a.Position, b.Position, t);
        state.Rotation = Slerp(a.Rotation, b.Rotation, t);
        state.LocalScale = Vector3.Lerp(a.LocalScale, b.LocalScale, t);
        state.Velocity = Vector3.Lerp(a.Velocity, b.Velocity, t);
        return state;
    }

    private static BallItemState BlendBall(BallItemState a, BallItemState b, float t)
    {
        BallItemState state = t < 0.5f ? a : b;
        state.Position = Vector3.Lerp(a.Position, b.Position, t);
        state.Rotation = Slerp(a.Rotation, b.Rotation, t);
        state.LocalScale = Vector3.Lerp(a.LocalScale, b.LocalScale, t);
        state.Velocity = Vector3.Lerp(a.Velocity, b.Velocity, t);
        return state;
    }

    private static PickableItemState BlendPickable(PickableItemState a, PickableItemState b, float t)
    {
        PickableItemState state = t < 0.5f ? a : b;
        state.Position = Vector3.Lerp(a.Position, b.Position, t);
        state.Rotation = Slerp(a.Rotation, b.Rotation, t);
        return state;
    }

    /// <summary>
    /// Equal rotations are kept as they are, so an unset (all zero) rotation stays unset.
    /// </summary>
    private static Quaternion Slerp(Quaternion a, Quaternion b, float t)
    {
        return a.Equals(b) ? a : Quaternion.Slerp(a, b, t);
    }
}
