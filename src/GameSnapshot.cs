using System.Collections.Generic;

/// <summary>
/// The state of every player, ball and pickable at server tick TickId, by id.
/// </summary>
public class GameSnapshot
{
    public uint TickId;
    public Dictionary<byte, PlayerItemState> PlayersStates = new Dictionary<byte, PlayerItemState>();
    public Dictionary<byte, BallItemState> BallsStates = new Dictionary<byte, BallItemState>();
    public Dictionary<byte, PickableItemState> PickabalesStates = new Dictionary<byte, PickableItemState>();

    /// <summary>
    /// Builds the delta's snapshot on this one, its base: removed ids are dropped, added and
    /// changed items replace those here. This snapshot is left as it is.
    /// </summary>
    public GameSnapshot Reconstruct(GameSnapshotDelta delta)
    {
        GameSnapshot snapshot = new GameSnapshot { TickId = delta.TickId };
        Apply(PlayersStates, delta.PlayersStates, delta.RemovedPlayers, snapshot.PlayersStates);
        Apply(BallsStates, delta.BallsStates, delta.RemovedBalls, snapshot.BallsStates);
        Apply(PickabalesStates, delta.PickabalesStates, delta.RemovedPickabales, snapshot.PickabalesStates);
        return snapshot;
    }

    private static void Apply<TState>(Dictionary<byte, TState> baseStates, Dictionary<byte, TState> changed,
        List<byte> removed, Dictionary<byte, TState> result)
    {
        foreach (KeyValuePair<byte, TState> item in baseStates)
        {
            result[item.Key] = item.Value;
        }
        if (removed != null)
        {
            foreach (byte id in removed)
            {
                result.Remove(id);
            }
        }
        if (changed != null)
        {
            foreach (KeyValuePair<byte, TState> item in changed)
            {
                result[item.Key] = item.Value;
            }
        }
    }
}
