using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using DralaLio.PlayerComponents;
using Example;
using FMODUnity;
using MoreMountains.Feedbacks;
using MoreMountains.Tools;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// The player's view (jobs P1 to P8): what the player item shows for the states, effects and events the server
// stand-in sends ("server player 0 PlayerState=..." sets what its snapshots carry).
public class PlayerViewTests : EngineTest
{
    private class Heard<T> : MMEventListener<T>
    {
        public readonly List<T> Events = new List<T>();

        public Heard()
        {
            // It registers itself when constructed, so it hears only the events raised after the
            // test creates it.
            MMEventManager.AddListener(this);
        }

        public void OnMMEvent(T e)
        {
            Events.Add(e);
        }
    }

    // What the start prints: a typed line whose handling throws prints "exception: ...".
    private readonly StringWriter output = new StringWriter();

    private static void Frames(Session session, int count)
    {
        for (int i = 0; i < count; i++)
        {
            session.Frame(0.02f);
        }
    }

    private static void FramesUntil(Session session, Func<bool> done, Action eachFrame = null)
    {
        // Gives up after 100 frames (2 s of game time) and then asserts the condition, so a
        // condition that is never met fails instead of hanging; eachFrame runs before every frame,
        // which lets a test inject something each time.
        for (int i = 0; i < 100 && !done(); i++)
        {
            eachFrame?.Invoke();
            session.Frame(0.02f);
        }
        Assert.True(done());
    }

    // The offline start, through its opening to GameOn.
    private Session Open(out PlayerItemClient player)
    {
        // output is shared by every later Type, so an exception printed at any point fails each
        // Type that comes after it.
        Session session = new Session(output);
        Frames(session, 40);
        // Players[0] is the player that pad 1 drives.
        player = LevelManagerClient.Instance.Players[0].PlayerItem;
        return session;
    }

    private void Type(Session session, string line, int frames = 8)
    {
        session.Run(line);
        // Checks everything printed since the start, not just this line's output.
        Assert.DoesNotContain("exception", output.ToString());
        Frames(session, frames);
    }

    private static bool Played(string line)
    {
        // Compares the whole recorded line, verb included, so "play", "start" and "stop" entries
        // are told apart.
        return RuntimeManager.Played.Any(r => r.ToString() == line);
    }

    [Fact]
    public void P1_SnapshotsMoveTurnAndHideThePlayer()
    {
        Session session = Open(out PlayerItemClient player);
        Heard<DralaLioClientEvent> heard = new Heard<DralaLioClientEvent>();

        // 25 frames toward -x give a velocity of (-5,0,0) and a yaw of 270, which faces -x, with
        // Standing kept as the previous state.
        Type(session, "1 move -1 0", 25);
        Assert.True(player.transform.position.x < -5f);
        Assert.Equal(new Vector3(-5f, 0f, 0f), player.CurrentVelocity);
        Assert.Equal(270f, player.model.transform.eulerAngles.y, 1);
        Assert.Equal(PlayerState.Moving, player.CurrentState());
        Assert.Equal(PlayerState.Standing, player.PreviousState());

        Type(session, "server player 0 PlayerState=Death");
        // The Death state raises a PlayerStun event whose first object is the player id.
        Assert.Contains(heard.Events, e => e.EventType == DralaLioEventTypes.PlayerStun && (byte)e.Objects[0] == 0);

        Type(session, "server player 0 IsAlive=0");
        // IsAlive=0 deactivates the whole item, not just its model.
        Assert.False(player.gameObject.activeSelf);
        Type(session, "server player 0 IsAlive=1 PlayerState=Standing");
        Assert.True(player.gameObject.activeSelf);
        Assert.Equal(PlayerState.Moving, player.CurrentState());
    }

    [Fact]
    public void P2_AnimatorFollowsStateAndKickState()
    {
        Session session = Open(out PlayerItemClient player);
        Animator animator = player.model.GetComponent<Animator>();
        // After the spawn, the animator is in JumpOut with Standing set.
        Assert.True(animator.GetCurrentAnimatorStateInfo(0).IsName("JumpOut"));
        Assert.True(animator.GetBool("Standing"));

        Type(session, "server player 0 PlayerState=Charge");
        Assert.True(animator.GetBool("Retracted"));
        Assert.False(animator.GetBool("Standing"));

        // The kick state is set with no frames in between, so the next snapshots carry it together
        // with PlayerState=Kick.
        session.Run("server kick 0 Locked");
        Type(session, "server player 0 PlayerState=Kick");
        Assert.True(animator.GetBool("Kick"));
        Assert.False(animator.GetBool("Retracted"));
        Assert.True(animator.GetCurrentAnimatorStateInfo(0).IsName("TestSimpleRig|Kick"));
        // While the kick is Locked the aim speed is 0.005; setting it Available later brings it
        // back to 1.
        Assert.Equal(0.005f, animator.GetFloat("KickAimSpeed"));

        session.Run("server kick 0 Available");
        Type(session, "server player 0 PlayerState=Freeze");
        Type(session, "1 move 0 1");
        Assert.True(animator.GetBool("Stun"));
        Assert.False(animator.GetBool("Kick"));
        Assert.Equal(1f, animator.GetFloat("KickAimSpeed"));
        // Speed follows the velocity's size: "1 move 0 1" gives 5, as in P1.
        Assert.Equal(5f, animator.GetFloat("Speed"), 3);
    }

    [Fact]
    public void P3_FaceFollowsStateAndBlinks()
    {
        Session session = Open(out PlayerItemClient player);
        Face face = player.GetFace();
        Material material = face.faceRenderer.materials[0];
        // The face material takes its textures from faceBank, so the checks compare against the
        // bank's own textures.
        Assert.Same(face.faceBank.GetMouth("Smiling_01"), material.GetTexture("_Mouth"));

        Type(session, "server player 0 PlayerState=Stun");
        Assert.Same(face.faceBank.GetEyes("Angry_01"), material.GetTexture("_Eyes"));
        Type(session, "server player 0 PlayerState=Standing");
        Assert.Same(face.faceBank.GetEyes("Smiling_01"), material.GetTexture("_Eyes"));

        // The eyes close for a moment at random, at most 8 s apart.
        bool blinked = false;
        // 180 frames of 50 ms are 9 s, more than the 8 s largest gap, so a blink must fall inside;
        // 10 more frames of 20 ms (0.2 s) bring the eyes back.
        for (int i = 0; i < 180 && !blinked; i++)
        {
            session.Frame(0.05f);
            blinked = material.GetTexture("_Eyes") == face.faceBank.GetEyes("Blinking_02");
        }
        Assert.True(blinked);
        Frames(session, 10);
        Assert.Same(face.faceBank.GetEyes("Smiling_01"), material.GetTexture("_Eyes"));
    }

    [Fact]
    public void P4_EffectBitsAndSpeedStateShowTheirEffects()
    {
        Session session = Open(out PlayerItemClient player);
        Heard<MMCameraShakeEvent> shakes = new Heard<MMCameraShakeEvent>();
        PlayerFXManager fx = player.PlayerFXManager;
        SpeedStateEffects speed = player.GetComponentInChildren<SpeedStateEffects>();
        Assert.False(fx.Flame.gameObject.activeSelf);

        // Four effect bits and HIGH speed come in one snapshot, and 25 frames let their effects
        // settle.
        Type(session, "server player 0 Effects=Freeze,Burn,Huge,Invincible SpeedState=HIGH", 25);
        Assert.True(fx.IceCube.activeSelf);
        Assert.True(fx.Flame.gameObject.activeSelf && fx.Flame.isPlaying);
        // Invincible grows the shield to 1.8; without it the shield shrinks back to 0.01.
        Assert.Equal(1.8f, fx.shield.transform.localScale.x, 3);
        // Only one shake for the effects, and clearing the bits later adds none.
        Assert.Single(shakes.Events);
        Assert.True(speed.trailLeft.emitting && speed.trailRight.emitting);
        // HIGH picks speedTrailColors[1]; RAPID picks index 3, as a later test shows.
        Assert.Equal(GameType.Instance.gameGeneralData.speedTrailColors[1], speed.trailLeft.startColor);

        Type(session, "server player 0 Effects=- SpeedState=NOT_RAPID", 25);
        Assert.False(fx.IceCube.activeSelf);
        Assert.False(fx.Flame.gameObject.activeSelf);
        Assert.Equal(0.01f, fx.shield.transform.localScale.x, 3);
        Assert.False(speed.trailLeft.emitting);
        Assert.Single(shakes.Events);

        // Alive again, and enabled again, a player that is not invincible shows no shield.
        Type(session, "server player 0 IsAlive=0");
        session.Server.Send("player 0 IsAlive=1");
        FramesUntil(session, () => player.gameObject.activeSelf);
        Assert.Equal(0.01f, fx.shield.transform.localScale.x, 3);
    }

    [Fact]
    public void P5_ChargeFillsTheGaugeBlinksSpinsAndReleases()
    {
        Session session = Open(out PlayerItemClient player);
        Image gauge = player.canvas.transform.Find("queueIcon").GetComponent<Image>();
        Material body = player.GetPlayerSkin().bodyRenderer.material;

        Type(session, "server player 0 PlayerState=Charge", 20);
        Assert.True(gauge.enabled);
        // After 20 frames (0.4 s) of charging, the gauge height lies between 1.2 and 2.5 and the
        // max-charge sound has not played.
        Assert.InRange(gauge.rectTransform.sizeDelta.y, 1.2f, 2.5f);
        Assert.False(Played("play event:/PlayerSoundManager/maxChargeSoundEvent"));

        // Full charge after 1 s: the sound, the FX and a blink of the body.
        bool blinked = false;
        // 50 more frames bring the charge to 70 frames, 1.4 s, past full charge at 1 s; blinked
        // keeps whether any frame showed intensity 1, because the blink is over by the end.
        for (int i = 0; i < 50; i++)
        {
            session.Frame(0.02f);
            blinked |= body.GetFloat("_BlinkIntensity") == 1f;
        }
        Assert.Equal(3f, gauge.rectTransform.sizeDelta.y, 3);
        Assert.True(Played("play event:/PlayerSoundManager/maxChargeSoundEvent"));
        Assert.True(player.PlayerFXManager.fullyChargeFx.isPlaying);
        Assert.True(blinked);
        Assert.Equal(0f, body.GetFloat("_BlinkIntensity"));
        // The charge has spun the model away from the identity rotation.
        Assert.NotEqual(Quaternion.identity, player.modelForSpin.transform.localRotation);

        Type(session, "server player 0 PlayerState=Dash");
        // A Dash after a full charge plays the max-charge release and hides the gauge.
        Assert.True(Played("play event:/PlayerSoundManager/releaseMaxChargeSoundEvent"));
        Assert.False(gauge.enabled);
        // The dash keeps the spun pose; the next state turns the model back.
        Type(session, "server player 0 PlayerState=Standing");
        Assert.Equal(Quaternion.identity, player.modelForSpin.transform.localRotation);
    }

    [Fact]
    public void P6_SkinPropsCrownAndTeamBands()
    {
        Session session = new Session(output);
        // Scores carried from an earlier round, before the players are made: player 1 leads.
        FramesUntil(session, () => session.Server.Sent.Contains("UpdateScore SteamLoad"));
        Type(session, "server UpdateScore 0:2,1:0 SteamLoad", 40);
        LevelManagerClient level = LevelManagerClient.Instance;
        PlayerClient second = level.Players[1];
        Material body = second.PlayerItem.GetPlayerSkin().bodyRenderer.material;
        Assert.Same(second.SetupData.texture, body.GetTexture("_MainTex"));
        Assert.Equal(second.SetupData.colorPalette.mainBodyColor, body.GetColor("_HighlightColor"));
        Assert.NotNull(level.Players[0].PlayerItem.transform.Find("propHolder/crownPrefab(Clone)"));
        // The crown is a clone under propHolder, and its material has a texture.
        Assert.NotNull(level.Players[0].PlayerItem.transform.Find("propHolder/crownPrefab(Clone)").GetComponent<Renderer>().sharedMaterial.GetTexture("_MainTex"));
        Assert.Empty(second.PlayerItem.transform.Find("propHolder").Cast<Transform>());

        // A team player wears the team's bands from its spawn, once however often it spawns.
        second.SetTeam(Team.TEAM2);
        Type(session, "server SpawnPlayer 1 3,0,0");
        Type(session, "server SpawnPlayer 1 3,0,0");
        Transform[] worn = second.PlayerItem.transform.Find("propHolder").Cast<Transform>().ToArray();
        // Two spawns still leave exactly one wrist band and one head band.
        Assert.Equal(new[] { "wristBand(Clone)", "headBand(Clone)" }, worn.Select(t => t.name));
        Assert.All(worn, t => Assert.Same(second.SetupData.teamSetupData.mat, t.GetComponent<SkinnedMeshRenderer>().sharedMaterial));
        // The team's highlight replaces the palette's highlight checked above.
        Assert.Equal(second.SetupData.teamSetupData.HighLightColor, body.GetColor("_HighlightColor"));
    }

    [Fact]
    public void P7_NameTagRingTargetLineAndBoneTracker()
    {
        Session session = new Session(output);
        // Waits until the player items exist, then until the spawn shows the model.
        FramesUntil(session, () => LevelManagerClient.Instance != null && LevelManagerClient.Instance.PlayersItem.Count > 0);
        LevelManagerClient level = LevelManagerClient.Instance;
        PlayerItemClient player = level.PlayersItem[0];
        FramesUntil(session, () => player.model.activeSelf);
        // The name tag shows from the spawn until the game starts.
        Assert.True(player.NameCanvas.playerName.enabled && player.NameCanvas.gameObject.activeInHierarchy);
        Assert.Equal("Player 1", player.NameCanvas.playerName.text);
        // 20 more frames reach GameOn, which hides the name tag.
        Frames(session, 20);
        Assert.Equal(GameState.GameOn, level.State.Value);
        Assert.False(player.NameCanvas.gameObject.activeSelf);

        Color ringColor = player.Player.SetupData.colorPalette.ringColor;
        Assert.Equal(ringColor, player.Ring.transform.Find("ring").GetComponent<Image>().color);

        // A released ball is dropped as a target; in the tutorial fight the line goes to the other player, and turns solid within kick range.
        Shapes.Line line = player.PlayerTargetIndicator.GetComponent<Shapes.Line>();
        Type(session, "server ball 1 0,0,2");
        // The line ends at the ball whatever the ball's own scale.
        Vector3 lineStart = line.Start;
        // Read, changed and stored back into the server's table, so later snapshots carry scale 2
        // for the ball.
        BallItemState huge = session.Server.Balls[1];
        huge.LocalScale = new Vector3(2f, 2f, 2f);
        session.Server.Balls[1] = huge;
        Frames(session, 8);
        Assert.Equal(lineStart, line.Start);
        // Removing the ball drops it as the line's target before the tutorial fight starts.
        Type(session, "server ball 1 -");
        Type(session, "server StartTutoFight");
        Assert.True(line.enabled);
        // In the fight the line runs to the other player, with Start.x at 6 to two decimals, and
        // stays Rounded while out of kick range.
        Assert.Equal(6f, line.Start.x, 2);
        Assert.Equal(Shapes.DashType.Rounded, line.DashType);
        // 45 frames moving toward +x (0.9 s) bring player 0 within kick range: the line becomes
        // Basic with full alpha.
        Type(session, "1 move 1 0", 45);
        Assert.Equal(Shapes.DashType.Basic, line.DashType);
        Assert.Equal(1f, line.ColorStart.a);

        // The shield follows its bone when standing or kicking, and stays at the centre while rolling.
        Transform shield = player.PlayerFXManager.shield.transform;
        // Letting go of the stick leaves the player standing, and the shield sits on its bone at
        // the model's position plus 0.5 up.
        Type(session, "1 move 0 0", 3);
        Assert.Equal(player.model.transform.position + new Vector3(0f, 0.5f, 0f), shield.position);
        Type(session, "server player 0 PlayerState=Rolling");
        // While Rolling, the shield sits at its parent's origin.
        Assert.Equal(Vector3.zero, shield.localPosition);
    }

    [Fact]
    public void P8_PlayerSoundsFollowStatesEffectsAndEvents()
    {
        Session session = Open(out PlayerItemClient player);
        Assert.True(Played("play event:/PlayerSoundManager/firstSpawnSoundEvent"));

        Type(session, "server player 0 PlayerState=Kick");
        Assert.True(Played("play event:/PlayerSoundManager/kickSoundEvent") && Played("play event:/PlayerSoundManager/kickVoxSoundEvent"));
        Type(session, "server player 0 PlayerState=Charge");
        // The charging sound is started rather than played, so a later state can stop it: Fall
        // stops it and plays the falling sound.
        Assert.True(Played("start event:/PlayerSoundManager/chargingSoundEvent"));
        Type(session, "server player 0 PlayerState=Fall");
        Assert.True(Played("stop event:/PlayerSoundManager/chargingSoundEvent") && Played("play event:/PlayerSoundManager/fallingSoundEvent"));
        // The 8 frames after this line deliver the bits in several snapshots.
        Type(session, "server player 0 Effects=Freeze,Burn");
        // Effects start once when their bit comes, however many snapshots carry it.
        Assert.Single(RuntimeManager.Played, r => r.ToString() == "play event:/PlayerSoundManager/freezeSoundEvent");
        Assert.True(Played("play event:/PlayerSoundManager/burnSoundEvent"));
        // Burn also starts a looping burning sound, which stops once the bits clear.
        Assert.True(Played("start event:/SoundManager/burningBallSoundEvent"));
        Type(session, "server player 0 Effects=-");
        Assert.True(Played("stop event:/SoundManager/burningBallSoundEvent"));
        // A score event for player 0, followed by 2 frames, plays the goal sound.
        Type(session, "server DralaLioEvent_AddScore 0 1", 2);
        Assert.True(Played("play event:/PlayerSoundManager/playerGoalSoundEvent"));
    }

    [Fact]
    public void SpeedEffectsOfAPlayerFastBeforeItsFirstSpawnShowAtTheSpawn()
    {
        Session session = new Session(output);
        FramesUntil(session, () => LevelManagerClient.Instance != null && LevelManagerClient.Instance.PlayersItem.Count > 0);
        LevelManagerClient level = LevelManagerClient.Instance;
        PlayerItemClient player = level.PlayersItem[0];
        // Snapshots that reach the hidden player before the server spawns it: it already goes fast.
        FramesUntil(session, () => player.model.activeSelf, () =>
        {
            // Built fresh each frame with the server's current tick, carrying RAPID speed for
            // player 0 while it is still hidden.
            GameSnapshot snapshot = new GameSnapshot { TickId = session.Server.TickId };
            snapshot.PlayersStates[0] = new PlayerItemState { SpeedState = (byte)SpeedState.RAPID, Position = new Vector3(-3f, 0f, 0f), Rotation = Quaternion.identity, LocalScale = Vector3.one, IsAlive = true };
            level.Listener.SendGameState(snapshot);
        });
        SpeedStateEffects speed = player.GetComponentInChildren<SpeedStateEffects>();
        Assert.True(speed.trailLeft.emitting);
        Assert.Equal(GameType.Instance.gameGeneralData.speedTrailColors[3], speed.trailLeft.startColor);
        // The animator still plays JumpOut, so the early snapshots did not skip the spawn
        // animation.
        Assert.True(player.model.GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).IsName("JumpOut"));
    }

    [Fact]
    public void OnlyAChargeEndingInADashReleasesWithASoundByItsCharge()
    {
        Session session = Open(out PlayerItemClient player);
        // A 10-frame charge (0.2 s) ending in a Dash, then a 30-frame charge ending in a Stun:
        // neither plays any release sound.
        Type(session, "server player 0 PlayerState=Charge", 10);
        Type(session, "server player 0 PlayerState=Dash");
        Type(session, "server player 0 PlayerState=Charge", 30);
        Type(session, "server player 0 PlayerState=Stun");
        Assert.DoesNotContain(RuntimeManager.Played, r => r.Event.Contains("release"));

        // A 30-frame charge (0.6 s), under the 1 s full charge from P5, ending in a Dash gives
        // exactly one release: the plain sound, not the max-charge one.
        Type(session, "server player 0 PlayerState=Charge", 30);
        Type(session, "server player 0 PlayerState=Dash");
        Assert.Single(RuntimeManager.Played, r => r.Event.Contains("release"));
        Assert.True(Played("play event:/PlayerSoundManager/releaseSoundEvent"));
    }

    [Fact]
    public void WhileAimingTheModelKeepsOnlyTheServersYaw()
    {
        Session session = Open(out PlayerItemClient player);
        // The server's stored state is read, changed and stored back, so its snapshots carry a
        // pitch of 10, a yaw of 90 and Aim.
        PlayerItemState state = session.Server.Players[0];
        state.Rotation = Quaternion.Euler(10f, 90f, 0f);
        state.PlayerState = (byte)PlayerState.Aim;
        session.Server.Players[0] = state;
        Frames(session, 8);
        // Aim drops the pitch and keeps the yaw; once the state is Standing again, the pitch of 10
        // shows.
        Assert.Equal(0f, player.model.transform.eulerAngles.x, 2);
        Assert.Equal(90f, player.model.transform.eulerAngles.y, 2);

        Type(session, "server player 0 PlayerState=Standing");
        Assert.Equal(10f, player.model.transform.eulerAngles.x, 2);
    }
}
