/*
 * Tests kick and ball feedback by putting balls and kick states into the server snapshots with
 * typed lines. Play starts a session and runs 40 frames into the game before its lines, and Run
 * follows each batch of lines with 8 frames so their effects show. Sounds are checked by their
 * recorded "verb path" text, colours with a small tolerance, and scene objects by name lookups.
 * Some lines are sent without frames, so their effect must happen during the call itself.
 */
using System.Collections;
using System.IO;
using DralaLio.BallComponent;
using DralaLio.Modifiers;
using DralaLio.UI;
using Example;
using FMODUnity;
using MoreMountains.FeedbacksForThirdParty;
using Rewired;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// Kick and ball jobs K1 to K5, run from the start: balls and kick states put into the server stand-in's
/// snapshots by typed lines, events sent through it.
/// </summary>
public class KickBallTests : EngineTest
{
    private Session session;

    // The offline start run into GameOn, then the given typed lines and the frames that show them.
    private LevelManagerClient Play(params string[] lines)
    {
        session = new Session(TextWriter.Null);
        // Forty frames bring the offline start into the running game before any line is sent.
        Step(40);
        Run(lines);
        return LevelManagerClient.Instance;
    }

    private void Run(params string[] lines)
    {
        foreach (string line in lines)
        {
            session.Run(line);
        }
        // Eight frames after the whole batch let every line's visual and sound effects apply.
        Step(8);
    }

    private void Step(int frames)
    {
        for (int i = 0; i < frames; i++)
        {
            session.Frame(0.02f);
        }
    }

    private static bool Played(string sound)
    {
        // A recording prints as its verb and path, for example "play event:/...", so the verb must
        // match too.
        return RuntimeManager.Played.Exists(r => r.ToString() == sound);
    }

    private static bool Near(Color a, Color b)
    {
        // The sum of the absolute channel differences must be under 0.01, which allows for float
        // rounding in tints.
        return Mathf.Abs(a.r - b.r) + Mathf.Abs(a.g - b.g) + Mathf.Abs(a.b - b.b) + Mathf.Abs(a.a - b.a) < 0.01f;
    }

    private static GameObject Find(string name)
    {
        // FindObjectsOfType returns only active objects, so an inactive object gives null, as does
        // no match; the first match wins.
        return System.Array.Find(Object.FindObjectsOfType<Transform>(), t => t.name == name)?.gameObject;
    }

    private static T Child<T>(Component root, string name) where T : Component
    {
        // Inactive children are included, and the first one with the exact name is returned.
        foreach (T c in root.GetComponentsInChildren<T>(true))
        {
            if (c.name == name)
            {
                return c;
            }
        }
        return null;
    }

    [Fact]
    public void K1_KickStatesShowRingArrowAimConeAndRumbleAndInterkickShakesTheCamera()
    {
        // Ball 1 at (0,0,2) and player 0 able to kick it: the ring shows in the player's colour
        // and the arrow points at the ball.
        LevelManagerClient level = Play("server ball 1 0,0,2", "server kick 0 Available Ball 1");
        PlayerItemClient player = level.Players[0].PlayerItem;
        Image circle = Child<Image>(level.Balls[1], "Circle");
        GameObject arrow = Child<Transform>(player, "Arrow").gameObject;
        Assert.True(circle.gameObject.activeInHierarchy);
        Assert.Equal(player.Player.SetupData.colorPalette.ringColor, circle.color);
        Assert.True(arrow.activeInHierarchy);
        // Player 1 at (-3,0,0), the ball at (0,0,2): the arrow turns toward (3,2), 56 degrees clockwise.
        Assert.Equal(360f - 56.31f, arrow.transform.parent.localEulerAngles.z, 1);

        Run("server kick 0 Unlocked Ball 1 0,1 1");
        KickAimCanvas aim = player.GetComponentInChildren<KickAimCanvas>(true);
        Assert.True(aim.kickAimCanvas.activeSelf);
        // The aim canvas sits on the ball's position, raised to y 0.1.
        Assert.Equal(new Vector3(0f, 0.1f, 2f), aim.transform.position);
        Assert.True(Near(Color.yellow, Child<Image>(aim, "aimIndicatorImage").color));
        Assert.False(arrow.activeInHierarchy);
        // The unlock rumbles the first motor of player 0's first joystick at full strength.
        Assert.Equal(1f, ReInput.players.GetPlayer(0).controllers.Joysticks[0].GetVibration(0));
        Assert.True(Played("play event:/PlayerSoundManager/kickLockedSoundEvent"));

        Run("server kick 0 Locked Ball 1", "server InterKickEvent 0 -1,0,1");
        // The Locked kick and the interkick run in one batch before the Null kick hides the aim;
        // the camera shakes once, with amplitude 2.
        Run("server kick 0 Null");
        Assert.False(aim.kickAimCanvas.activeSelf);
        MMCinemachineCameraShaker shaker = Camera.main.GetComponent<MMCinemachineCameraShaker>();
        Assert.Equal(1, shaker.ShakeCount);
        Assert.Equal(2f, shaker.CurrentAmplitude);
        Assert.True(Played("play event:/FxManagerClient/interKickSoundEvent"));
        Assert.False(circle.gameObject.activeInHierarchy);

        // A ring with no sequencers plays its animator: when one of two players aiming at the ball leaves it, the
        // ring shows again in the other's colour.
        BallRing ring = circle.GetComponentInParent<BallRing>();
        // The ring's private fields are set by name so that it has an animator and no sequencers,
        // which makes it use the animator path.
        Animator ringAnimator = ring.gameObject.AddComponent<Animator>();
        Parts.Set(ring, "animator", ringAnimator);
        Parts.Set(ring, "showSequencer", null);
        Parts.Set(ring, "hideSequencer", null);
        Run("server kick 0 Available Ball 1", "server kick 1 Available Ball 1");
        Run("server kick 0 Null");
        // With both players available on ball 1, removing player 0 shows the ring again in player
        // 1's ring colour.
        Assert.Equal(level.Players[1].SetupData.colorPalette.ringColor, circle.color);
        Assert.True(ringAnimator.GetCurrentAnimatorStateInfo(0).IsName("ShowRing"));
    }

    [Fact]
    public void K2_ImpactsAndCollisionsGiveFxSoundsAndRumbleOnThePlayerOrBall()
    {
        LevelManagerClient level = Play("server ball 1 0,0,2");
        // The impact places its effect at the given point with a y rotation of 90; the smoke puff
        // appears on the ball.
        Run("server ImpactEvent 0 1 -3,0,1 90", "server StopGettingKickedEvent 1 0");
        Joystick pad = ReInput.players.GetPlayer(0).controllers.Joysticks[0];
        GameObject impact = Find("BallImpactFx(Clone)");
        Assert.Equal(new Vector3(-3f, 0f, 1f), impact.transform.position);
        Assert.Equal(90f, impact.transform.eulerAngles.y, 1);
        Assert.Equal(level.Balls[1].transform.position, Find("SmokePuffPrefab(Clone)").transform.position);
        ParticleSystem trail = level.Balls[1].GetBallFXManager().kickedTrailParticle;
        Step(3);
        Assert.False(trail.isPlaying);

        // No frames are run: a second stop event for the same ball makes the trail play during the
        // call itself.
        session.Run("server StopGettingKickedEvent 1 0");
        Assert.True(trail.isPlaying);
        Run("server WallCollisionEvent 0 1 5", "server BallCollisionEvent 0 1 3");
        // Both collisions involving player 0 rumble that player's pad, two vibrations in all.
        Assert.Equal(2, pad.VibrationCount);
        Run("server PlayerGettingKicked 0", "server TakeImpactEvent 0", "server InvincibleImpact 1 0", "server WallCollisionEvent 1 0 4");
        foreach (string sound in new[] { "start event:/SoundManager/impactWallSoundEvent", "start event:/SoundManager/impactBallSoundEvent",
            "play event:/PlayerSoundManager/gettingKickedSoundEvent", "play event:/SoundManager/playerTakingImpactSoundEvent", "play event:/SoundManager/impactInvincibleSoundEvent" })
        {
            Assert.True(Played(sound), sound);
        }
        // The events in the previous batch add their sounds but no further vibration on player 0's
        // pad.
        Assert.Equal(2, pad.VibrationCount);
        // The last wall collision, with force 4, sets the Force parameter on the wall impact
        // sound.
        Assert.Contains(RuntimeManager.ParameterSets, p => p.Event == "event:/SoundManager/impactWallSoundEvent" && p.Name == "Force" && p.Value == 4f);

        // A disabled rumble leaves the pad still; events for a ball already released throw nothing.
        level.Players[0].PlayerItem.GetComponentInChildren<HDRumbleController>().enabled = false;
        Run("server BallCollisionEvent 0 1 3", "server ball 1 -");
        Assert.Equal(2, pad.VibrationCount);
        foreach (string line in new[] { "ImpactEvent 1 0 0,0,0 0", "WallCollisionEvent 1 0 3", "BallCollisionEvent 1 0 3", "InvincibleImpact 1 0" })
        {
            // Sent straight to the server object for the released ball; since the base class
            // rethrows engine exceptions, any throw fails the test.
            session.Server.Send(line);
        }
    }

    [Fact]
    public void K3_OwnerTintModifierModelsAndFireOnTheBall()
    {
        LevelManagerClient level = Play("server ball 1 0,0,2 IDLE 1");
        // The model update switches the ball to the spike model with the fire material in its
        // third slot and starts the flame and its burning sound.
        Run("server Ball_Property_UpdateModel 1 SPIKE,ON_FIRE");
        BallItemClient ball = level.Balls[1];
        ModelHolderManager models = ball.ModelHolderManager;
        // Ball 1 was created with owner 1, so its neutral model wears player 1's body colour.
        Assert.True(Near(level.Players[1].SetupData.colorPalette.mainBodyColor, models.neutralModel.meshRenderer.material.GetColor("_BallColor")));
        Assert.True(models.spikeModel.gameObject.activeSelf);
        Assert.False(models.neutralModel.gameObject.activeSelf);
        Assert.Same(models.spikeModel.gameObject, ball.model);
        Assert.Same(models.fireMaterial, models.spikeModel.meshRenderer.sharedMaterials[2]);
        Assert.True(ball.GetBallFXManager().Flame.isPlaying);
        Assert.True(Played("start event:/SoundManager/burningBallSoundEvent"));

        Run("server ball 1 -");
        // Ball 1 is released and ball 2 arrives; the same object comes back from the pool under
        // the new id.
        Run("server ball 2 1,0,2 IDLE 0");
        Assert.False(level.Balls.ContainsKey(1));
        Assert.Same(ball, level.Balls[2]);
        // The pool hands the ball out again for a new ball, which does not burn and wears the default model in its own owner's tint.
        Assert.True(Played("stop event:/SoundManager/burningBallSoundEvent"));
        Assert.False(ball.GetBallFXManager().Flame.gameObject.activeSelf);
        Assert.Same(models.neutralModel.gameObject, ball.model);
        Assert.True(models.neutralModel.gameObject.activeSelf && !models.spikeModel.gameObject.activeSelf);
        Assert.NotSame(models.fireMaterial, models.spikeModel.meshRenderer.sharedMaterials[2]);
        Assert.True(Near(level.Players[0].SetupData.colorPalette.mainBodyColor, models.neutralModel.meshRenderer.material.GetColor("_BallColor")));
    }

    [Fact]
    public void K4_DodgeTeamTintSpikesOutAndInTimerBallBlinksAndExplodes()
    {
        // Ball ids carry their type in the top three bits: 32 a spike ball, 64 a timer ball, 96 a dodge ball.
        LevelManagerClient level = Play("server ball 32 0,0,2 RAPID", "server ball 64 2,0,2", "server ball 96 -2,0,2");
        // The dodge ball takes the team material, the timer ball starts and blinks, and the spike
        // ball deploys its spikes to scale 108.
        Run("server DodgeBall_UpdateImpact 96 TEAM1", "server TimerExploseBall_Start 64", "server TimerExploseBall_Blink 64");
        DodgeBallClient dodge = level.Balls[96].GetComponentInChildren<DodgeBallClient>();
        Assert.Same(dodge.team1Mat, dodge.spikeBallMesh.sharedMaterials[2]);
        GameObject spikes = level.Balls[32].GetComponentInChildren<SpikeBallClient>().spikes;
        Assert.Equal(108f, spikes.transform.localScale.x, 3);
        Material timer = level.Balls[64].GetComponent<TimerExploseBallClient>().meshRenderer.material;
        Color blink = timer.color;
        Step(2);
        // Two frames are enough for the blink to change the timer ball's colour.
        Assert.NotEqual(blink, timer.color);
        Assert.True(Played("start event:/BallSoundManager/countdownSoundEvent"));
        // Blink with id 1 starts the player countdown sound rather than the ball one.
        Run("server TimerExploseBall_Blink 1");
        Assert.True(Played("start event:/PlayerSoundManager/countdownSoundEvent"));

        Run("server SpikeBall_Retract 32", "server PlayerKillEvent 32 0,0,2", "server TimerExploseBall_Explosion 64 2,0,2");
        Step(15);
        // After the retract, 15 frames bring the spikes down to scale 10.
        Assert.Equal(10f, spikes.transform.localScale.x, 3);
        Assert.True(Played("play event:/FxManagerClient/spikeKillSoundEvent"));
        Assert.True(Played("stop event:/BallSoundManager/countdownSoundEvent"));
        Assert.True(Played("play event:/FxManagerClient/ExplosionSoundEvent"));
        Color after = timer.color;
        Step(10);
        // After the explosion the colour stays fixed over 10 frames, so the blinking has stopped.
        Assert.Equal(after, timer.color);
    }

    [Fact]
    public void K5_SpawnPadsPreviewTheSpawnInTheTubeAndAlertTheHud()
    {
        // Pad 0 spawns a Ball for owner 1: it loads in cyan and previews the ball in the tube in
        // that player's spawned tint.
        LevelManagerClient level = Play("server SpawnerBallSpawn 0 Ball 1");
        BallSpawnerClient pad = BallSpawnerManagerClient.Instance.BallSpawners[0];
        MaterialPropertyBlock glow = new MaterialPropertyBlock();
        pad.shaderAnimator.meshRenderer.GetPropertyBlock(glow);
        Assert.Equal("Load", pad.shaderAnimator.CurrentAnimation);
        Assert.Equal(Color.cyan, glow.GetColor("_PadColor"));
        ModelHolder tubeBall = Child<ModelHolder>(pad, "Ball");
        Assert.True(tubeBall.gameObject.activeInHierarchy);
        Assert.False(Child<ModelHolder>(pad, "SpikeBall").gameObject.activeSelf);
        Assert.Equal(level.Players[1].SetupData.colorPalette.spawnedBallTint, tubeBall.meshRenderer.material.GetColor("_BallColor"));
        Assert.True(Played("play event:/BallSpawnerClient/spawnSoundEvent"));
        // Fifty frames (1 s) later the pad is paused on "Fire" and the tube ball is hidden.
        Step(50);
        Assert.Equal("Fire", pad.shaderAnimator.CurrentAnimation);
        Assert.True(pad.shaderAnimator.IsPaused);
        Assert.False(tubeBall.gameObject.activeInHierarchy);

        BallSpawnerClient pad2 = BallSpawnerManagerClient.Instance.BallSpawners[1];
        PlayerItemClient player = level.Players[1].PlayerItem;
        // Run without frames: the player is moved to pad 1's pre-spawn point during the call.
        session.Run("server SpawnerPlayerSpawn 1 1");
        Assert.Equal(pad2.preSpawnPoint.position, player.transform.position);
        PlayerModelHolder tubePlayer = pad2.GetComponentInChildren<PlayerModelHolder>(true);
        Assert.True(tubePlayer.gameObject.activeInHierarchy);
        Assert.Same(player.Player.SetupData.texture, tubePlayer.meshRenderer.material.GetTexture("_MainTex"));
        Step(2);
        PlayerSpawnAlert alert = UIManager.Instance.GetComponentInChildren<PlayerSpawnAlert>();
        Assert.Same(player.Player.SetupData.Icon, alert.playerIcon.sprite);
        // The alert sits at the screen point of the pad's alert hook and shows the player's icon.
        Assert.Equal(Camera.main.WorldToScreenPoint(pad2.spawnAlertHook.transform.position), alert.transform.position);
        Step(50);
        Assert.False(tubePlayer.gameObject.activeInHierarchy);
    }

    [Fact]
    public void KickHintWaitsFifteenSecondsWithoutAKickAndTheAimAtAHoleTintsEachKick()
    {
        LevelManagerClient level = Play("server ball 1 0,0,2", "server kick 0 Available Ball 1");
        PlayerKickClient kick = level.Players[0].PlayerItem.GetPlayerKick();
        GameObject prompt = Child<Transform>(kick.kickButton, "Prompt").gameObject;
        Assert.False(prompt.activeSelf);

        // The watcher counts one tick (0.02 s) a frame: 15 s is 750 frames; a Locked kick waits 25 s again.
        IEnumerator watcher = kick.KickActionWatcher();
        // 740 steps stay under the 750 needed, and 20 more pass it.
        Advance(watcher, 740);
        Assert.False(kick.showKickButton);
        Advance(watcher, 20);
        Assert.True(kick.showKickButton);
        kick.Property_KickState.Value = KickStateValues.Locked;
        // Under a Locked kick, 1240 steps stay below the 25 s wait of 1250 steps, and 20 more pass
        // it.
        Advance(watcher, 1240);
        Assert.False(kick.showKickButton);
        Advance(watcher, 20);
        Assert.True(kick.showKickButton);
        kick.Property_KickState.Value = KickStateValues.Available;

        Run("server kick 0 Available Ball 1");
        // Because showKickButton was set during the watcher steps, the next Available state shows
        // the prompt; a Null kick hides it.
        Assert.True(prompt.activeSelf);
        Run("server kick 0 Null");
        Assert.False(prompt.activeSelf);

        Image indicator = Child<Image>(kick, "aimIndicatorImage");
        Color own = level.Players[0].SetupData.colorPalette.aimCanvasColor;
        // Each new Unlocked kick tints the indicator yellow, and a Locked kick brings back the
        // player's own aim colour.
        Run("server kick 0 Unlocked Ball 1 0,1 1");
        Assert.True(Near(Color.yellow, indicator.color));
        Run("server kick 0 Locked Ball 1");
        Assert.True(Near(own, indicator.color));
        Run("server kick 0 Unlocked Ball 1 1,0 1");
        Assert.True(Near(Color.yellow, indicator.color));
    }

    /// <summary>
    /// Moves the coroutine on by hand, one MoveNext per step, ignoring what it yields, so no frames
    /// or game time pass.
    /// </summary>
    private static void Advance(IEnumerator routine, int steps)
    {
        for (int i = 0; i < steps; i++)
        {
            routine.MoveNext();
        }
    }

    [Fact]
    public void BallSpawnAlertsShowOnlyInSoccerWithTheModeIconAndStopAfterTheArenaChange()
    {
        Play("server SpawnerBallSpawn 0 Ball 0");
        MultiplayerModeData mode = GameType.Instance.gameModeData;
        PlayerSpawnAlert prefab = UIManager.Instance.spawnAlert;
        // In the default mode a ball spawn raises no alert.
        Assert.Null(UIManager.Instance.GetComponentInChildren<PlayerSpawnAlert>());

        mode.multiplayerGameMode = MultiplayerGameMode.GoalFootSoccer;
        Run("server SpawnerBallSpawn 0 Ball 0");
        Assert.Same(prefab.footIcon, UIManager.Instance.GetComponentInChildren<PlayerSpawnAlert>().playerIcon.sprite);
        // Object.Destroy takes effect at the end of a frame; the next Run's frames clear the old
        // alert before the new one is looked up.
        Object.Destroy(UIManager.Instance.GetComponentInChildren<PlayerSpawnAlert>().gameObject);

        mode.multiplayerGameMode = MultiplayerGameMode.GoalHeadSoccer;
        Run("server SpawnerBallSpawn 1 Ball 0");
        // Head soccer shows the tennis icon, where foot soccer showed the foot icon.
        Assert.Same(prefab.tennisIcon, UIManager.Instance.GetComponentInChildren<PlayerSpawnAlert>().playerIcon.sprite);
        Object.Destroy(UIManager.Instance.GetComponentInChildren<PlayerSpawnAlert>().gameObject);

        // After the arena change, neither ball nor player spawns raise an alert.
        Run("server UpdateState ArenaChange", "server SpawnerBallSpawn 0 Ball 0", "server SpawnerPlayerSpawn 1 1");
        Assert.Null(UIManager.Instance.GetComponentInChildren<PlayerSpawnAlert>());
    }

    [Fact]
    public void SpikeBallRollingAndWallSoundsCarrySpeedDeployAndForce()
    {
        // Spike ball 32, deployed and moving at 10 on x; the wall hit carries force 7.
        Play("server ball 32 0,0,2 RAPID 255 10,0,0");
        Run("server WallCollisionEvent 32 0 7");
        const string rolling = "event:/SoundManager/ballRollingSoundEvent", wall = "event:/SoundManager/impactWallSoundEvent";
        // The rolling sound gets the Speed and Deploy parameters, and the wall impact gets Deploy
        // and Force, as recorded parameter sets.
        Assert.Contains(RuntimeManager.ParameterSets, p => p.Event == rolling && p.Name == "Speed" && p.Value == 0.5f);
        Assert.Contains(RuntimeManager.ParameterSets, p => p.Event == rolling && p.Name == "Deploy" && p.Value == 1f);
        Assert.Contains(RuntimeManager.ParameterSets, p => p.Event == wall && p.Name == "Deploy" && p.Value == 1f);
        Assert.Contains(RuntimeManager.ParameterSets, p => p.Event == wall && p.Name == "Force" && p.Value == 7f);
    }
}
