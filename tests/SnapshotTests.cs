/*
 * Checks how the client rebuilds game state: blending snapshots around a render time, applying a
 * delta to its base, and syncing its clock onto the server's.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class SnapshotTests : EngineTest
{
    /// <summary>
    /// A snapshot with only player 0, placed at x, so each check reads a single number.
    /// </summary>
    private static GameSnapshot Snapshot(uint tickId, float x)
    {
        GameSnapshot snapshot = new GameSnapshot { TickId = tickId };
        snapshot.PlayersStates[0] = new PlayerItemState { Position = new Vector3(x, 0f, 0f), Rotation = Quaternion.identity };
        return snapshot;
    }

    [Fact]
    public void InterpolatorBlendsTheTwoStatesAroundTheRenderTime()
    {
        GameStateInterpolator interpolator = new GameStateInterpolator();
        // With no state added, Get returns a snapshot with no players rather than failing.
        Assert.Empty(interpolator.Get(40).PlayersStates);

        interpolator.AddState(Snapshot(10, 0f));
        interpolator.AddState(Snapshot(12, 4f));
        // Added out of order; the blend below still uses ticks 10 and 11 in tick order.
        interpolator.AddState(Snapshot(11, 2f));

        // Tick 12 is at 240 ms: 30 ms back is 210 ms, halfway between ticks 10 and 11.
        Assert.Equal(1f, interpolator.Get(30).PlayersStates[0].Position.x, 3);
        // With no delay the newest state, tick 12, is returned as it is.
        Assert.Equal(4f, interpolator.Get(0).PlayersStates[0].Position.x, 3);
        Assert.Equal(2f, interpolator.GetByTickId(11).PlayersStates[0].Position.x, 3);
    }

    [Fact]
    public void DeltaIsRebuiltOnItsBaseSnapshot()
    {
        GameSnapshot baseSnapshot = Snapshot(5, 1f);
        baseSnapshot.BallsStates[3] = new BallItemState();
        GameSnapshotDelta delta = new GameSnapshotDelta
        {
            TickId = 7,
            DeltaTickId = 5,
            RemovedBalls = new List<byte> { 3 },
            PlayersStates = new Dictionary<byte, PlayerItemState> { [1] = new PlayerItemState { Position = Vector3.one } }
        };

        // The delta keeps base player 0, adds player 1 and removes ball 3; the base itself keeps
        // its ball.
        GameSnapshot rebuilt = baseSnapshot.Reconstruct(delta);

        Assert.Equal(7u, rebuilt.TickId);
        Assert.Equal(new[] { (byte)0, (byte)1 }, rebuilt.PlayersStates.Keys);
        Assert.Empty(rebuilt.BallsStates);
        Assert.Single(baseSnapshot.BallsStates);
    }

    [Fact]
    public void TimeSyncMovesTheClientClockOntoTheServerClock()
    {
        TimeDataClient time = new TimeDataClient();
        time.Init();
        // Ten frames of 0.01 s move the clock to 100 ms.
        Frames(10, 0.01f);
        Assert.Equal(100u, time.TimeMs);

        // The request left at 60 ms and came back at 100 ms: the server is 20 ms further on.
        time.Sync(60, 5000);
        Assert.Equal(5020u, time.TimeMs);
        // One 20 ms frame moves the synced clock from 5020 to 5040.
        Frames(1, 0.02f);
        Assert.Equal(5040u, time.TimeMs);

        // A correction backwards holds the clock still rather than going back.
        time.Sync(5040, 10);
        Assert.Equal(5040u, time.TimeMs);
    }
}
