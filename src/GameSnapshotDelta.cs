using System.Collections.Generic;

/// <summary>
/// The snapshot of tick TickId told against the snapshot of tick DeltaTickId: the items added or
/// changed since then, and the ids of those removed.
/// </summary>
public class GameSnapshotDelta
{
    public uint TickId;
    public uint DeltaTickId;
    public Dictionary<byte, PlayerItemState> PlayersStates = new Dictionary<byte, PlayerItemState>();
    public Dictionary<byte, BallItemState> BallsStates = new Dictionary<byte, BallItemState>();
    public Dictionary<byte, PickableItemState> PickabalesStates = new Dictionary<byte, PickableItemState>();
    public List<byte> RemovedPlayers = new List<byte>();
    public List<byte> RemovedBalls = new List<byte>();
    public List<byte> RemovedPickabales = new List<byte>();
}
