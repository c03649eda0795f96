using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using DralaLio.UI;
using Example;
using FMODUnity;
using GameServer;
using LiteNetLib;
using MoreMountains.Tools;
using MoreMountains.TopDownEngine;
using Rewired;
using UnityEngine;
using Xunit;

public class MatchTests : EngineTest
{
    // The start's level, run until its opening is over (state GameOn).
    private static Session Opened(bool online = false)
    {
        // The null writer drops whatever the session prints; online picks the online sender and
        // listener pair that M2 checks.
        Session session = new Session(TextWriter.Null, online);
        // 40 frames of 20 ms are 0.8 s of game time; the assert below fails the test at once if
        // the opening has not reached GameOn by then.
        Run(session, 40);
        Assert.Equal(GameState.GameOn, LevelManagerClient.Instance.State.Value);
        return session;
    }

    private static void Run(Session session, int frames, float deltaTime = 0.02f)
    {
        for (int i = 0; i < frames; i++)
        {
            session.Frame(deltaTime);
        }
    }

    // Runs the opening up to SpawnClientPlayers (the players made, not yet spawned).
    private static LevelManagerClient UntilPlayersAreMade(Session session)
    {
        // Stops on the first frame that reaches the state, so the players exist but are still
        // hidden; the 40-frame cap keeps a stuck opening from looping forever, and the
        // null-conditional covers frames before the level instance exists.
        for (int i = 0; i < 40 && LevelManagerClient.Instance?.State.Value != GameState.SpawnClientPlayers; i++)
        {
            session.Frame(0.02f);
        }
        Assert.Equal(GameState.SpawnClientPlayers, LevelManagerClient.Instance.State.Value);
        return LevelManagerClient.Instance;
    }

    private static Vector3 At(byte playerId)
    {
        // Reads the view's transform, so it gives where the client draws the player.
        return LevelManagerClient.Instance.Players[playerId].PlayerItem.transform.position;
    }

    // The online connection as the level sees it: every packet sent is kept, then handed to the server stand-in.
    private class Recording : IClientGS
    {
        public readonly OnlineServer Server;
        public readonly List<object> Packets = new List<object>();

        public Recording(OnlineServer server)
        {
            Server = server;
        }

        public void SetServiceGameListenerClient(IServiceGameListenerClient listener) => Server.SetServiceGameListenerClient(listener);
        public byte GetLocalPeerId() => Server.GetLocalPeerId();
        public void Update() => Server.Update();

        public void Send<T>(T packet, DeliveryMethod deliveryMethod) where T : class, new()
        {
            // Kept before forwarding, so Packets holds the send order, including what the level
            // sends before the server answers.
            Packets.Add(packet);
            Server.Send(packet, deliveryMethod);
        }
    }

    private class CameraEvents : MMEventListener<MMCameraEvent>
    {
        public readonly List<MMCameraEvent> Heard = new List<MMCameraEvent>();
        public void OnMMEvent(MMCameraEvent e) => Heard.Add(e);
    }

    [Fact]
    public void M1_OfflineStartMakesLocalPlayersAndJoinsTheInProcessServer()
    {
        Session session = Opened();
        LevelManagerClient level = LevelManagerClient.Instance;

        // Offline, both sides of the connection run in process, and the local players come from
        // pads 0 and 1 in that order.
        Assert.IsType<ClientSenderOffline>(level.Sender);
        Assert.IsType<ClientListenerOffline>(level.Listener);
        Assert.Equal(new[] { 0, 1 }, level.PlayersMatch.Select(p => Assert.IsType<PlayerClientLocalOffline>(p).PlayerInput.GetId()));
        // The level's own PlayerJoined opened the server's match, once.
        Assert.Equal(1, session.Server.OpenCount);
        // After the opening, every player item's model is shown.
        Assert.All(level.PlayersItem, item => Assert.True(item.model.activeSelf));
    }

    [Fact]
    public void M2_OnlineStartMakesTheLocalAndRemotePlayersAndARemoteStickMovesItsPlayer()
    {
        Session session = Opened(online: true);
        LevelManagerClient level = LevelManagerClient.Instance;

        Assert.IsType<ClientSenderOnline>(level.Sender);
        Assert.IsType<ClientListenerOnline>(level.Listener);
        Assert.IsType<PlayerClientLocalOnline>(level.Players[0]);
        Assert.IsType<PlayerClientRemote>(level.Players[1]);
        Assert.Equal(1, session.Server.OpenCount);
        // The remote player starts at (3,0,0) and the local one at (-3,0,0); pad 2 drives the
        // remote player, so only its z grows while player 0 stays where it was.
        Assert.Equal(new Vector3(3f, 0f, 0f), At(1));
        Assert.True(level.Players[1].PlayerItem.model.activeSelf);

        session.Run("2 move 0 1");
        // 25 frames are 0.5 s; the check asks only for z > 1, which leaves slack for how fast the
        // player gets going.
        Run(session, 25);

        Assert.True(At(1).z > 1f);
        Assert.Equal(new Vector3(-3f, 0f, 0f), At(0));
    }

    [Fact]
    public void M3_EachStateDoesItsPart()
    {
        Session session = new Session(TextWriter.Null);
        CameraEvents camera = new CameraEvents();
        // Registered before the first frame, so all three camera events from SpawnClientPlayers
        // are heard, in the order they were sent.
        MMEventManager.AddListener(camera);
        LevelManagerClient level = UntilPlayersAreMade(session);

        // InitLevel set the mode for the music; SpawnClientPlayers made the player items hidden, the HUD and the camera follow.
        Assert.Equal((float)MultiplayerGameMode.Duel, RuntimeManager.GlobalParameters["Game Mode (map)"]);
        Assert.Equal(2, level.PlayersItem.Count);
        Assert.All(level.PlayersItem, item => Assert.False(item.model.activeSelf));
        Assert.Equal(2, UnityEngine.Object.FindObjectsOfType<PlayerLivePanel>().Length);
        Assert.Equal(new[] { MMCameraEventTypes.SetConfiner, MMCameraEventTypes.SetTargetCharacter, MMCameraEventTypes.StartFollowing }, camera.Heard.Select(e => e.EventType));
        // Heard[1] is the SetTargetCharacter event, and its target is the first player item.
        Assert.Same(level.PlayersItem[0], camera.Heard[1].TargetCharacter);

        Run(session, 20);
        Assert.Equal(GameState.GameOn, level.State.Value);
        // Reaching GameOn hides the name tags that showed from the spawn.
        Assert.All(level.PlayersItem, item => Assert.False(item.NameCanvas.gameObject.activeSelf));

        // Cleared so the reveal-sound check sees only the sounds played from the countdown on.
        RuntimeManager.Played.Clear();
        session.Run("server UpdateState LevelChangeCountdown");
        Run(session, 10);
        Assert.Contains(RuntimeManager.Played, s => s.Event == "event:/PlayerScorePanel/revealSound");

        session.Run("server UpdateState WaitingPressToLeaveRound");
        Assert.True(ScorePanelManager.Instance.scorePanelPressA.activeSelf);
        Assert.True(level.waitForPressA);
        Run(session, 3);
        // waitForPressA stays true over three idle frames: only a press ends the wait.
        Assert.True(level.waitForPressA);
        session.Run("2 b");
        // The press typed for pad 2 is read on the next frame, which clears the wait and plays the
        // UI sound.
        session.Frame(0.02f);
        Assert.False(level.waitForPressA);
        Assert.Contains(RuntimeManager.Played, s => s.Event == "event:/UIManager/uiPressed");
    }

    [Fact]
    public void M4_TicksFollowTheClockAndTimeSyncResponsesAlignIt()
    {
        Session session = Opened();
        LevelManagerClient level = LevelManagerClient.Instance;
        // With the 40 opening frames that makes 110 frames, or 2200 ms: one request at once and
        // one after 2000 ms give two responses.
        Run(session, 70);

        // A request at once, then every 2000 ms of ticks.
        Assert.Equal(2, session.Server.Sent.Count(s => s == "TimeSyncResponse"));
        Assert.Equal(session.Server.ClockMs, level.TimeData.TimeMs);
        // TickId is the clock divided by TickRateMs, so both stay tied to the server clock.
        Assert.Equal(level.TimeData.TimeMs / TimeData.TickRateMs, level.TickId);

        // A server clock 1000 ms ahead: the client's clock and its ticks move on with it.
        uint before = level.TimeData.TimeMs;
        // The response carries the request's client time and a server time 1000 ms later.
        session.Run($"server TimeSyncResponse {before} {before + 1000}");
        session.Frame(0.02f);
        // Worked out: 1000 ms from the offset plus 20 ms for the frame that follows gives before +
        // 1020.
        Assert.Equal(before + 1020, level.TimeData.TimeMs);
        Assert.Equal(level.TimeData.TimeMs / TimeData.TickRateMs, level.TickId);
    }

    [Fact]
    public void M5_OfflineEachLocalPlayersStickGoesToTheServerEachTick()
    {
        Session session = Opened();

        session.Run("2 move 0 -1");
        session.Frame(0.02f);

        // Pad 2's stick reaches the server's input slot 1 on the next frame; slot 0 stays zero
        // because pad 1 was not touched.
        Assert.Equal(new Vector2(0f, -1f), session.Server.Inputs[1].Move);
        Assert.Equal(Vector2.zero, session.Server.Inputs[0].Move);
        Run(session, 25);
        Assert.True(At(1).z < -1f);
    }

    [Fact]
    public void OnlineInputsNotYetAcknowledgedAreSentAgainNewestFirst()
    {
        // The online level is built, and its connection is swapped for a Recording before any
        // frame runs, so the first packet, the join, is captured.
        OnlineServer server = Level.BuildOnline();
        Recording connection = new Recording(server);
        ClientGSHolder.Instance.clientGS = connection;
        for (int i = 0; i < 5; i++)
        {
            Engine.Frame(0.02f);
            // Set after each frame, so the stick reads zero for the first ticks and (1,0) for the
            // later ones.
            ReInput.players.GetPlayer(0).SetAxis("Move Horizontal", i >= 2 ? 1f : 0f);
        }

        // No state has come back yet: each packet holds every input since tick 1, newest first.
        Assert.IsType<GSPackets.GS_PlayerJoined>(connection.Packets[0]);
        Assert.Equal(0u, LevelManagerClient.Instance.LastStateReceivedId);
        TickInputs last = connection.Packets.OfType<GSPackets.GS_SendInputs>().Last().TickInputs;
        Assert.True(last.TickId > 2);
        // With nothing acknowledged, the packet for tick N carries N inputs, ticks 1 to N:
        // Inputs[0] is the newest, (1,0), and the last one is the oldest, zero.
        Assert.Equal((int)last.TickId, last.Inputs.Length);
        Assert.Equal(new Vector2(1f, 0f), last.Inputs[0].Move);
        Assert.Equal(Vector2.zero, last.Inputs[last.Inputs.Length - 1].Move);

        // 40 more frames let the server's states come back to the level.
        for (int i = 0; i < 40; i++)
        {
            Engine.Frame(0.02f);
        }
        // Once the server's states come back, only the newest input goes.
        last = connection.Packets.OfType<GSPackets.GS_SendInputs>().Last().TickInputs;
        Assert.Single(last.Inputs);
        Assert.Equal(new Vector2(1f, 0f), server.Core.Inputs[0].Move);
    }

    [Fact]
    public void M6_SnapshotsMovePlayersAndSpawnAndReleaseBallsAndPickables()
    {
        Session session = Opened();
        LevelManagerClient level = LevelManagerClient.Instance;

        // Between two received states the player is drawn part way.
        session.Run("1 move 1 0");
        // After 10 frames of moving, the player is at x. A 10 ms frame then adds 0.05: 5 units per
        // second (the speed P1 shows) × 0.01 s, checked to 3 decimals.
        Run(session, 10);
        float x = At(0).x;
        session.Frame(0.01f);
        Assert.Equal(x + 0.05f, At(0).x, 3);

        // Each line sets what the server's snapshots carry; the five frames after them let the
        // snapshots arrive.
        session.Run("server Ball 3 1,0,1");
        session.Run("server Ball 40 0,0,2");
        session.Run("server Pickable 2 2,0,2");
        session.Run("server Pickable 33 0,0,0");
        session.Run("server Pickable 70 -2,0,2");
        Run(session, 5);

        // Ball ids 3 and 40 give different ball views, and pickable ids 2 and 70 give an idol view
        // and a jinx-ghost view.
        Assert.Equal("BallClient", level.Balls[3].name);
        Assert.Equal(new Vector3(1f, 0f, 1f), level.Balls[3].transform.position);
        Assert.Equal("SpikeBallClient", level.Balls[40].name);
        Assert.IsType<IdolClient>(level.Pickables[2]);
        Assert.IsType<JinxGhostClient>(level.Pickables[70]);
        Assert.Equal(new Vector3(-2f, 0f, 2f), level.Pickables[70].transform.position);
        Assert.False(level.Pickables.ContainsKey(33)); // a cloner has no view

        DralaLio.BallComponent.BallItemClient ball = level.Balls[3];
        // "-" takes ball 3 out of the snapshots.
        session.Run("server Ball 3 -");
        Run(session, 5);
        Assert.False(level.Balls.ContainsKey(3));
        // Removal deactivates the view instead of destroying it, and the next ball, id 5, reuses
        // that same object, active again.
        Assert.False(ball.gameObject.activeSelf);

        session.Run("server Ball 5 3,0,3");
        Run(session, 5);
        Assert.Same(ball, level.Balls[5]);
        Assert.True(ball.gameObject.activeSelf);

        // A delta on the last state received takes the ball out again.
        session.Server.Opened = false;
        // The delta is built on the last state received, so the level can apply it; it lists only
        // ball 5 as removed, so ball 40 stays.
        uint last = level.LastStateReceivedId;
        level.Listener.SendGameStateDelta(new GameSnapshotDelta { DeltaTickId = last, TickId = last + 1, RemovedBalls = new List<byte> { 5 } });
        Run(session, 5);
        Assert.False(level.Balls.ContainsKey(5));
        Assert.True(level.Balls.ContainsKey(40));
    }

    [Fact]
    public void M7_SpawnPlayerShowsThePlayerWhereTheServerSaysAndSpawnFxPlaysThere()
    {
        Session session = new Session(TextWriter.Null);
        LevelManagerClient level = UntilPlayersAreMade(session);
        Assert.All(level.PlayersItem, item => Assert.False(item.model.activeSelf));

        // SpawnPlayer places and shows player 1 with no further frames, and plays the first-spawn
        // sound.
        session.Run("server SpawnPlayer 1 2,0,2");
        session.Run("server PlayPlayerSpawnFx 4,0,4");

        Assert.Equal(new Vector3(2f, 0f, 2f), At(1));
        Assert.True(level.Players[1].PlayerItem.model.activeSelf);
        Assert.Contains(RuntimeManager.Played, s => s.Event == "event:/PlayerSoundManager/firstSpawnSoundEvent");
        // The spawn FX is a clone made at the given point.
        Assert.Contains(UnityEngine.Object.FindObjectsOfType<Transform>(), t => t.name.EndsWith("(Clone)") && t.position == new Vector3(4f, 0f, 4f));
    }

    [Fact]
    public void M8_TieBreakKeepsOnlyItsPlayersAndTeamsSkinThePlayers()
    {
        Session session = new Session(TextWriter.Null);
        session.Frame(0.02f);
        // The tie-break is sent after the first frame, ahead of the rest of the opening.
        session.Run("server UpdateIsTieBreaker 1 1");
        Run(session, 40);
        LevelManagerClient level = LevelManagerClient.Instance;

        // Only player 1 is kept, and only one live panel is made.
        Assert.Equal(new byte[] { 1 }, level.FilteredPlayerForTieBreak().Select(p => p.PlayerId));
        Assert.Single(UnityEngine.Object.FindObjectsOfType<PlayerLivePanel>());

        // Each pair is player:team; teams are numbered from 1 while teamSetupDatas starts at 0, so
        // team 2 maps to teams[1].
        session.Run("server TeamSetupData 0:2,1:1");
        TeamSetupData[] teams = GameType.Instance.gameGeneralData.teamSetupDatas;
        Assert.Equal(Team.TEAM2, level.Players[0].Team);
        Assert.Same(teams[1], level.Players[0].SetupData.teamSetupData);
        Assert.Equal(Team.TEAM1, level.Players[1].Team);

        // A new spawn keeps the team's highlight.
        session.Run("server SpawnPlayer 0 0,0,0");
        // The team's highlight set up earlier survives the new spawn.
        Assert.Equal(teams[1].HighLightColor, level.Players[0].PlayerItem.playerSkin.bodyRenderer.material.GetColor("_HighlightColor"));
        // Player 1 is the only one on team 1, so GetPlayersFromTeam(teams[0]) returns just its
        // item.
        Assert.Equal(new List<PlayerItemClient> { level.Players[1].PlayerItem }, level.GetPlayersFromTeam(teams[0]));
    }

    [Fact]
    public void UnknownIdsFromTheServerAreWarnedOfAndTheLevelGoesOn()
    {
        Session session = Opened();
        TextWriter console = Console.Out;
        // Console output is caught and Debug.Quiet is turned off so the warnings get written; the
        // finally puts both back whatever happens, so later tests stay quiet.
        StringWriter log = new StringWriter();
        Debug.Quiet = false;
        Console.SetOut(log);
        try
        {
            // Each line names an id the level has no object for.
            session.Run("server SpawnerPlayerSpawn 0 9");
            session.Run("server Hole_ShowFlag 7 1");
            session.Run("server Hole_BlinkHole 7 2");
            session.Run("server TimerExploseBall_Start 12");
            Run(session, 3);
        }
        finally
        {
            Console.SetOut(console);
            Debug.Quiet = true;
        }

        Assert.Contains("Warning: SpawnerPlayerSpawn, player not found", log.ToString());
        // Split yields one more piece than there are matches, so minus one counts the warning:
        // once for each of the two hole commands.
        Assert.Equal(2, log.ToString().Split("Warning: Hole not found, Id : 7").Length - 1);
        Assert.Contains("Warning: Ball not found, Id : 12", log.ToString());
        // The level is still GameOn after the unknown ids.
        Assert.Equal(GameState.GameOn, LevelManagerClient.Instance.State.Value);
    }
}
