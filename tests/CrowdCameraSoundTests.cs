/*
 * Runs the offline example level and checks its crowd, camera, sound and a few scene tools in
 * tests named A6 to A8 and O1 to O4. Each test builds its own Session and advances it in 0.02 s
 * frames with Run. It drives the session through session.Run command lines: "server ..." injects a
 * server event, a leading number sends a player's input and "pause" opens the menu. Results are
 * read from scene objects looked up by name and from RuntimeManager.Played, counted by action and
 * event path. Some tests change the mode name, ambiance type or platform before or during the run,
 * and one starts a second, three-player session.
 */
using System.IO;
using System.Linq;
using Cinemachine;
using DralaLio.BallComponent;
using DralaLio.SpecialRules;
using Example;
using FMOD.Studio;
using FMODUnity;
using FSG.MeshAnimator;
using MoreMountains.FeedbacksForThirdParty;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class CrowdCameraSoundTests : EngineTest
{
    // The offline level from the start, run through its opening to GameOn.
    private static Session Opened()
    {
        Session session = new Session(TextWriter.Null);
        Run(session, 40);
        Assert.Equal(GameState.GameOn, LevelManagerClient.Instance.State.Value);
        return session;
    }

    private static void Run(Session session, int frames)
    {
        for (int i = 0; i < frames; i++)
        {
            session.Frame(0.02f);
        }
    }

    private static int Count(string action, string eventName)
    {
        // Action and path must both match, so a "start" and a "play" of the same event are counted
        // apart.
        return RuntimeManager.Played.Count(p => p.Action == action && p.Event == eventName);
    }

    // The scene object of that name, active or not.
    private static GameObject Named(string name)
    {
        // Takes the first match by name only, so a name must be unique to be meaningful; it
        // returns null when nothing has the name, which lets tests assert that a spawned effect
        // was destroyed.
        return Object.FindObjectsOfType<Transform>(true).FirstOrDefault(t => t.name == name)?.gameObject;
    }

    private static float Yaw(Vector3 from, Vector3 to)
    {
        // Heading about Y in degrees, 0 along +Z and 90 along +X, as eulerAngles.y reads: from the
        // origin to (1,0,1), Atan2(1,1) gives 45.
        return Mathf.Atan2(to.x - from.x, to.z - from.z) * Mathf.Rad2Deg;
    }

    [Fact]
    public void A6_SpectatorsAreSeatedTurnToTheirFavouritesAndCheerOnAnAction()
    {
        Session session = Opened();
        LevelManagerClient level = LevelManagerClient.Instance;
        Spectator[] spectators = CrowdManager.Instance.GetComponentsInChildren<Spectator>();
        SpectatorLocation[] seats = Object.FindObjectsOfType<SpectatorLocation>();

        // 85% of the 8 seats, each spectator on its own seat (jitter under 0.15) with a flag in hand.
        Assert.Equal(6, spectators.Length);
        Assert.Equal(6, seats.Count(s => s.HasSpectator()));
        Assert.All(spectators, s => Assert.Contains(seats, seat => Vector3.Distance(seat.transform.position, s.transform.position) < 0.15f));
        Assert.All(spectators, s => Assert.Single(s.GetComponentsInChildren<Transform>(), t => t.name == "Flag(Clone)"));

        // Favourites are dealt round-robin at StartGame; within a second each spectator faces its own.
        Run(session, 60);
        for (int i = 0; i < spectators.Length; i++)
        {
            // i % 2 follows the round-robin over two players, so spectators 0, 2 and 4 face player
            // 0 and 1, 3 and 5 face player 1; DeltaAngle makes 359 and -1 compare as equal.
            Vector3 favourite = level.PlayersItem[i % 2].transform.position;
            Assert.Equal(0f, Mathf.DeltaAngle(spectators[i].transform.eulerAngles.y, Yaw(spectators[i].transform.position, favourite)), 1);
        }

        // Once the favourites' cheer is over, an action makes the whole crowd cheer again.
        Run(session, 100);
        // After 160 frames in all, 3.2 s, every spectator is back to Idle.
        Assert.All(spectators, s => Assert.Equal("Idle", s.GetComponentInChildren<MeshAnimatorBase>().CurrentAnimation));
        session.Run("server PlayerActionType 0 Combo");
        Run(session, 25);
        // One Combo gives one cheer sound for the whole crowd, not one per spectator, within 0.5
        // s.
        Assert.Equal(1, Count("play", "event:/CrowdManager/crowdCheerSoundEvent"));
        Assert.All(spectators, s => Assert.Contains(s.GetComponentInChildren<MeshAnimatorBase>().CurrentAnimation, new[] { "Cheer", "Clap" }));
    }

    [Fact]
    public void CrowdWatchesTheMeanOfItsActiveBallsOnlyInBallModes()
    {
        Session session = Opened();
        Transform focus = CrowdManager.Instance.transform.Find("AttentionFocus");
        BallItemClient first = PoolManagerClient.Instance.GetBallFromPool("BallClient", new Vector3(2f, 0f, 4f));
        BallItemClient second = PoolManagerClient.Instance.GetBallFromPool("BallClient", new Vector3(6f, 0f, 0f));

        // A duel does not track balls: the focus stays at the origin.
        DralaLioClientEvent.Trigger(DralaLioEventTypes.OnBallSpawned, first);
        // The default mode is a duel, where spawned balls are not watched.
        Run(session, 1);
        Assert.Equal(Vector3.zero, focus.position);

        // With the mode named Football, (2,0,4) and (6,0,0) average to (4,0,2); the first ball is
        // triggered again here and still counts once.
        GameType.Instance.gameModeData.displayName = "Football";
        DralaLioClientEvent.Trigger(DralaLioEventTypes.OnBallSpawned, first);
        DralaLioClientEvent.Trigger(DralaLioEventTypes.OnBallSpawned, second);
        Run(session, 1);
        Assert.Equal(new Vector3(4f, 0f, 2f), focus.position);

        // An inactive ball is left out; a disabled one is removed.
        second.gameObject.SetActive(false);
        // Deactivating the second ball leaves the first as the only one averaged.
        Run(session, 1);
        Assert.Equal(first.transform.position, focus.position);
        second.gameObject.SetActive(true);
        // Once reactivated, the second ball counts again, while OnBallDisabled drops the first.
        DralaLioClientEvent.Trigger(DralaLioEventTypes.OnBallDisabled, first);
        Run(session, 1);
        Assert.Equal(second.transform.position, focus.position);
    }

    [Fact]
    public void A7_CameraFollowsThePlayersGroupAndShakesOnAnInterkick()
    {
        Session session = Opened();
        LevelManagerClient level = LevelManagerClient.Instance;
        CinemachineVirtualCamera vcam = Named("VirtualCamera").GetComponent<CinemachineVirtualCamera>();
        CinemachineTargetGroup group = Object.FindObjectOfType<CinemachineTargetGroup>();

        Assert.Same(group.transform, vcam.Follow);
        // The targets must be the player items, in the same order.
        Assert.Equal(level.PlayersItem.Select(p => p.transform), group.m_Targets.Select(t => t.target));
        // The camera is confined by the level's own collider.
        Assert.Same(level.GetComponent<Collider>(), vcam.GetComponent<CinemachineConfiner>().m_BoundingVolume);
        Assert.Equal(Named("CameraHook").transform.position, Named("LedScreenCamera").transform.position);

        session.Run("1 move 1 0");
        Run(session, 25);
        // After 0.5 s of input the midpoint has moved past x = 1, and the followed group's x
        // matches it to 3 decimals.
        Vector3 middle = (level.PlayersItem[0].transform.position + level.PlayersItem[1].transform.position) / 2f;
        Assert.True(middle.x > 1f);
        Assert.Equal(middle.x, vcam.Follow.position.x, 3);

        MMCinemachineCameraShaker shaker = vcam.GetComponent<MMCinemachineCameraShaker>();
        session.Run("server InterKickEvent 0 0,0,0");
        Run(session, 5);
        // One interkick gives exactly one shake within 5 frames.
        Assert.Equal(1, shaker.ShakeCount);

        // The rig shows the whole island from the game's start; the round's totals close up on a sole leader, a tie does not.
        Animator rig = Named("CameraRig").GetComponent<Animator>();
        Assert.True(rig.GetCurrentAnimatorStateInfo(0).IsName("FullIsland"));
        // Scores are id:total pairs: with 1 against 3, player 1 leads alone, so the rig switches
        // to PlayerCloseUp with no frame run and the close-up camera follows that player.
        session.Run("server UpdateScore 0:1,1:3 EndRound");
        Assert.True(rig.GetCurrentAnimatorStateInfo(0).IsName("PlayerCloseUp"));
        Assert.Same(level.Players[1].PlayerItem.transform, Named("CloseUpCamera").GetComponent<CinemachineVirtualCamera>().Follow);
        // A 3 to 3 tie sends the rig back to FullIsland.
        session.Run("server UpdateScore 0:3,1:3 EndRound");
        Assert.True(rig.GetCurrentAnimatorStateInfo(0).IsName("FullIsland"));

        // With three players, a higher total after an early tie still closes up on the leader.
        session = new Session(TextWriter.Null, false, 3);
        Run(session, 40);
        // The rig is looked up again because the new session has its own scene.
        rig = Named("CameraRig").GetComponent<Animator>();
        // Players 0 and 1 tie at 3 but player 2 has 5, so the close-up follows player 2.
        session.Run("server UpdateScore 0:3,1:3,2:5 EndRound");
        Assert.True(rig.GetCurrentAnimatorStateInfo(0).IsName("PlayerCloseUp"));
        Assert.Same(LevelManagerClient.Instance.Players[2].PlayerItem.transform, Named("CloseUpCamera").GetComponent<CinemachineVirtualCamera>().Follow);
    }

    [Fact]
    public void A8_LevelPlaysAmbienceAndStingersAndEachSceneEffect()
    {
        Session session = Opened();
        // The ambience starts with the level and again at StartGame (from both events), one loop left playing.
        Assert.Equal(3, Count("start", "event:/LevelSoundManager/ambianceSoundEvent"));
        Assert.Equal(2, Count("stop", "event:/LevelSoundManager/ambianceSoundEvent"));
        // The Hawaiian stinger plays once for the default ambiance, and the crowd idle loop is
        // started twice.
        Assert.Equal(1, Count("play", "event:/LevelSoundManager/hawaiiSoundEvent"));
        Assert.Equal(2, Count("start", "event:/CrowdManager/crowdIdleSoundEvent"));

        // All six events are placed at (1,0,1), so their sounds and effects can be matched by
        // position.
        foreach (string line in new[] { "PlayPlayerSpawnFx 1,0,1", "KickShootEvent 1,0,1", "InterKickEvent 0 1,0,1", "PlayerKillEvent 0 1,0,1", "TimerExploseBall_Explosion 0 1,0,1", "Sumo_PlayPlayerFallFx 1,0,1" })
        {
            session.Run("server " + line);
        }
        Run(session, 1);
        foreach (string sound in new[] { "kickReleasedSoundEvent", "interKickSoundEvent", "ExplosionSoundEvent", "spikeKillSoundEvent" })
        {
            // Single fails on none or on duplicates, so each of these sounds plays exactly once at
            // that point.
            Assert.Single(RuntimeManager.Played, p => p.Event == "event:/FxManagerClient/" + sound && p.Position == new Vector3(1f, 0f, 1f));
        }
        // Two of the six events are expected to leave a spawn effect there.
        Assert.Equal(2, Object.FindObjectsOfType<Transform>().Count(t => t.name == "SpawnEffect(Clone)" && t.position == new Vector3(1f, 0f, 1f)));
        Assert.True(Named("interKickFx(Clone)").GetComponent<ParticleSystem>().isPlaying);
        Assert.NotNull(Named("ExplosionEffect(Clone)"));
        Assert.NotNull(Named("splahEffect(Clone)"));
        // After 101 more frames, about 2 s, the interkick effect is destroyed, so Named returns
        // null.
        Run(session, 101);
        Assert.Null(Named("interKickFx(Clone)"));

        session.Run("server UpdateState MatchOver");
        // MatchOver plays the normal end stinger once.
        Assert.Equal(1, Count("play", "event:/GameGeneralData/normalEndSoundEvent"));
    }

    [Fact]
    public void JapaneseLevelPlaysTheSharedJapaneseStingers()
    {
        Session session = new Session(TextWriter.Null);
        // Set before the first frame, so the level starts with the Japanese ambiance.
        LevelDataHolder.Instance.GetLevelData().ambianceType = AmbianceType.Japanese;
        Run(session, 40);
        session.Run("server UpdateState MatchOver");

        Assert.Equal(1, Count("play", "event:/GameGeneralData/japaneseStartSoundEvent"));
        Assert.Equal(1, Count("play", "event:/GameGeneralData/japaneseEndSoundEvent"));
        // The sum is 0 only if neither the Hawaiian stinger nor the normal end stinger played.
        Assert.Equal(0, Count("play", "event:/LevelSoundManager/hawaiiSoundEvent") + Count("play", "event:/GameGeneralData/normalEndSoundEvent"));
    }

    [Fact]
    public void O1_LinkButtonOpensItsUrl()
    {
        // One frame builds the scene; invoking onClick directly skips the pointer and interactable
        // checks.
        Run(new Session(TextWriter.Null), 1);
        Named("LinkButton").GetComponent<Button>().onClick.Invoke();
        // The recorded list must hold exactly that one URL.
        Assert.Equal(new[] { CrowdCameraSound.Url }, Application.OpenedUrls);
    }

    [Fact]
    public void O2_LightningZapAndTrailFollowEachFrame()
    {
        Session session = Opened();
        LevelManagerClient level = LevelManagerClient.Instance;
        HotPotatoSpecialRules_Client rules = ScriptableObject.CreateInstance<HotPotatoSpecialRules_Client>();
        // Player index 1 is struck and the handle runs from (-3,0,0) to it; the ball moves along
        // (1,0,1), a 45 degree heading.
        rules.StrikeAndDelayDeath(level.PlayersItem[1]);
        rules.HandleToClosestPlayer(new Vector3(-3f, 0f, 0f), level.PlayersItem[1].transform);
        BallItemClient ball = PoolManagerClient.Instance.GetBallFromPool("BallClient");
        ball.SetState(new BallItemState { LocalScale = Vector3.one, Velocity = new Vector3(1f, 0f, 1f) });

        // Input for player 2 moves PlayersItem[1] along +z, as the z check shows, and the strike
        // then sits under that player at y 0.05.
        session.Run("2 move 0 1");
        Run(session, 25);
        Vector3 player = level.PlayersItem[1].transform.position;
        Assert.True(player.z > 1f);
        Assert.Equal(new Vector3(player.x, 0.05f, player.z), Named("LightningStrike(Clone)").transform.position);
        Transform zap = Named("StaticZap(Clone)").transform;
        // The zap sits halfway between origin and player; DeltaAngle(0, y) brings eulerAngles.y
        // from 0..360 into -180..180 so it compares with Yaw.
        Assert.Equal((new Vector3(-3f, 0f, 0f) + player) / 2f, zap.position);
        Assert.Equal(Yaw(new Vector3(-3f, 0f, 0f), player), Mathf.DeltaAngle(0f, zap.eulerAngles.y), 2);
        Assert.Equal(45f, ball.GetComponentInChildren<TrailOrientation>().transform.eulerAngles.y, 2);

        // From higher up, the zap keeps the same heading.
        zap.GetComponent<StaticZap>().origin = new Vector3(-3f, 4f, 0f);
        Run(session, 1);
        Assert.Equal(Yaw(new Vector3(-3f, 0f, 0f), level.PlayersItem[1].transform.position), Mathf.DeltaAngle(0f, zap.eulerAngles.y), 2);
    }

    [Fact]
    public void O3_LawnMeshGrowsOnlyWhereTheDensityMapIsWhite()
    {
        Opened();
        Mesh lawn = Named("Lawn").GetComponent<MeshFilter>().sharedMesh;
        // 12 rows of 20 blades over 10 x 6: the 8 left columns always grow, the 7 right ones never.
        Assert.InRange(lawn.vertexCount / 3, 12 * 8, 12 * 13);
        Assert.Equal(-5.05f, lawn.vertices.Min(v => v.x), 2);
        Assert.True(lawn.vertices.Max(v => v.x) < 1.3f);

        // A lawn built higher up keeps its blades at its own height: 0.3 tall.
        GameObject raised = Named("Lawn");
        raised.transform.position = new Vector3(0f, 2f, 0f);
        // GeneratePositions rebuilds the mesh after the move.
        raised.GetComponent<GrassInstancer>().GeneratePositions();
        Assert.Equal(0.3f, raised.GetComponent<MeshFilter>().sharedMesh.vertices.Max(v => v.y), 3);
    }

    [Fact]
    public void O4_PauseMenuGlyphsTurnPerButtonOnSwitch()
    {
        Session session = Opened();
        // Set before pausing so the menu builds its Switch glyphs.
        Application.platform = RuntimePlatform.Switch;
        session.Run("pause");
        Run(session, 1);

        // Rotating each shadow offset by its glyph's angle gives (6,-6) every time: (-6,-6) at 90
        // degrees, (-6,6) at 180 and (6,6) at 270 all turn into it.
        foreach ((string button, float angle, Vector2 shadow) in new[] { ("A", 0f, new Vector2(6, -6)), ("B", 270f, new Vector2(6, 6)), ("X", 180f, new Vector2(-6, 6)), ("Y", 90f, new Vector2(-6, -6)) })
        {
            GameObject glyph = Named("Glyph" + button);
            Assert.Equal(angle, glyph.transform.localEulerAngles.z, 2);
            Assert.Equal(shadow, glyph.GetComponent<Shadow>().effectDistance);
        }
    }
}
