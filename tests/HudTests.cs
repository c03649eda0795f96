/*
 * Tests the in-game HUD against events and state changes sent through a Session. Open builds a
 * session with a chosen player count and lets a callback edit the game mode data before the first
 * 40 frames, so the level starts with those settings. Send runs one typed line and then steps
 * frames. Field reads private members by reflection, and Played counts recorded sound events by
 * exact path. Calling Open a second time within a test replaces the session, so each half of such
 * a test sees a fresh level.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using BrunoMikoski.AnimationSequencer;
using DralaLio.Modifiers;
using DralaLio.UI;
using Example;
using FMODUnity;
using MoreMountains.Tools;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// The HUD (jobs H1 to H6) from the start: live panels and their reactions, above-player messages, the round
/// clock, the intro panels and the pause menu, driven by the server stand-in's events and the players' devices.
/// </summary>
public class HudTests : EngineTest
{
    private Session session;

    /// <summary>
    /// The mode callback runs after the session exists but before any frame, which is the only
    /// point where the edited data affects how the level is built.
    /// </summary>
    private void Open(int players = 2, Action<MultiplayerModeData> mode = null)
    {
        session = new Session(TextWriter.Null, false, players);
        mode?.Invoke(GameType.Instance.gameModeData);
        // Forty frames (0.8 s) are enough for the level to set up its HUD.
        Run(40);
    }

    private void Run(int frames)
    {
        for (int i = 0; i < frames; i++)
        {
            session.Frame(0.02f);
        }
    }

    private void Send(string line, int frames = 1)
    {
        session.Run(line);
        Run(frames);
    }

    /// <summary>
    /// Looks up the first panel under the given holder slot; it returns null when that holder has
    /// none, as the team score layout leaves for the later slots.
    /// </summary>
    private static PlayerLivePanel Panel(int slot) => UIManager.Instance.playerPanelHolders[slot].GetComponentInChildren<PlayerLivePanel>();

    private static PlayerSetupData Setup(int id) => LevelManagerClient.Instance.Players[(byte)id].SetupData;

    /// <summary>
    /// Searches public and non-public instance fields. A wrong name makes GetField return null, and
    /// the call then throws NullReferenceException.
    /// </summary>
    private static T Field<T>(object target, string name) => (T)target.GetType().GetField(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).GetValue(target);

    /// <summary>
    /// Matches the event path exactly, so a count of 1 means exactly one play of that event.
    /// </summary>
    private static int Played(string path) => RuntimeManager.Played.Count(r => r.Event == path);

    /// <summary>
    /// Collects every client event type it hears, once it is registered with MMEventManager.
    /// </summary>
    private class Heard : MMEventListener<DralaLioClientEvent>
    {
        public readonly List<DralaLioEventTypes> Events = new List<DralaLioEventTypes>();

        public void OnMMEvent(DralaLioClientEvent e) => Events.Add(e.EventType);
    }

    [Fact]
    public void H1_LivePanelsAreBuiltForEachPlayerWithLivesIconAndColours()
    {
        Open();

        for (int slot = 0; slot < 2; slot++)
        {
            PlayerLivePanel panel = Panel(slot);
            Assert.Equal(slot, panel.playerId);
            Assert.Equal(3, panel.lives.Count);
            Assert.All(panel.lives, life => Assert.Same(Setup(slot).LifeSprite, life.GetComponent<Image>().sprite));
            Assert.True(panel.livesHolder.activeSelf);
            Assert.False(panel.scoreText.gameObject.activeSelf);
            Assert.False(panel.IdolSlider.gameObject.activeSelf);
            Assert.Same(Setup(slot).IconBg, Field<Image>(panel.IconHolder.GetComponentInChildren<ModularIcon>(), "bgImage").sprite);
            Assert.Equal(Setup(slot).colorPalette.mainUiColor, panel.rollTip.GetComponent<TextMeshProUGUI>().color);
        }
        Assert.Equal(new Vector3(-256f, 0f, 0f), Panel(0).transform.localPosition);
        // The second panel is mirrored with an x scale of -1 and placed at +256, opposite the
        // first at -256.
        Assert.Equal(new Vector3(-1f, 1f, 1f), Panel(1).transform.localScale);
        Assert.Equal(new Vector3(256f, 0f, 0f), Panel(1).transform.localPosition);
        Transform row = UIManager.Instance.playerLivePanelHolder.transform;
        Assert.Equal(row.GetComponent<PlayerLivePanelHolder>().pos[0], row.localPosition);
    }

    [Fact]
    public void H2_LivePanelShowsLivesLostPointsModifiersAndTutorialTicks()
    {
        Open();
        PlayerLivePanel panel = Panel(0);
        ModularIcon icon = panel.IconHolder.GetComponentInChildren<ModularIcon>();
        // The kill sequencer gets a one-second step so it is still playing 15 frames (0.3 s)
        // later, when it is checked.
        icon.onKillSequencer.animationSteps = new[] { new AnimationStepBase { Duration = 1f } };

        // Player 0 loses one life: 3 becomes 2, and the last point, index 2, shrinks to zero while
        // index 1 stays.
        Send("server DralaLioEvent_PlayerDie 0 1", 15);
        Assert.Equal(2, panel.liveLeft);
        Assert.Equal(Vector3.zero, panel.lives[2].pointImage.transform.localScale);
        Assert.Equal(Vector3.one, panel.lives[1].pointImage.transform.localScale);
        Assert.Same(Field<Sprite>(panel, "koIcon"), Field<Image>(icon, "faceImage").sprite);
        Assert.True(icon.onKillSequencer.IsPlaying);
        Assert.Equal(3, Panel(1).liveLeft);
        // The player's spawn brings the smiling face back, on its own panel only.
        Send("server DralaLioEvent_PlayerDie 1 0");
        // Player 1 also died, but only player 0 respawns, so only panel 0 gets the smiling face
        // back.
        Send("server SpawnPlayer 0 0,0,0");
        Assert.Same(Field<Sprite>(panel, "smilingIcon"), Field<Image>(icon, "faceImage").sprite);
        Assert.Same(Field<Sprite>(panel, "koIcon"), Field<Image>(Panel(1).IconHolder.GetComponentInChildren<ModularIcon>(), "faceImage").sprite);

        // A second gain cuts the first one's animation short: the total is written at once, in the panel's colour.
        Send("server DralaLioEvent_AddScore 0 1", 5);
        // The second gain comes 5 frames into the first one's animation; "2" must show at once and
        // still show 20 frames later.
        Send("server DralaLioEvent_AddScore 0 2");
        Assert.Equal("2", panel.scoreText.text);
        Assert.Equal(Setup(0).colorPalette.UiHighlight, panel.scoreText.color);
        Run(20);
        Assert.Equal("2", panel.scoreText.text);
        // A panel that never scored keeps an empty text.
        Assert.Equal("", Panel(1).scoreText.text);

        ModifierData snail = ModifierDataInventory.Instance.ModifiersPerType[ModifierDataType.RocketSnail];
        Send("server DralaLioModifierEvent_AddModifier RocketSnail 0");
        // Single also checks that exactly one modifier icon was added, carrying the snail's icon.
        Assert.Same(snail.modifierIcon, Assert.Single(panel.modifiers).pointImage.sprite);
        Assert.Empty(Panel(1).modifiers);
        Send("server DralaLioModifierEvent_RemoveModifier RocketSnail 0");
        Assert.Empty(panel.modifiers);

        Send("server ValidateTutoKick 0");
        Assert.Same(panel.checkMark, panel.crossKick.sprite);
        // Each tutorial action ticks only its own cross: after the kick, the roll cross is still
        // not a check mark.
        Assert.NotSame(panel.checkMark, panel.crossRoll.sprite);
        Send("server ValidateTutoRoll 0");
        Assert.Same(panel.checkMark, panel.crossRoll.sprite);
    }

    [Fact]
    public void H2_IdolGaugeFillsWithPointsAndGlowsWhileTheIdolIsHeld()
    {
        Open(mode: m =>
        {
            m.multiplayerGameMode = MultiplayerGameMode.FiftyShades;
            // In this mode the idol gauge replaces the score text. With a maximum of 4, one point
            // fills it to 1 / 4 = 0.25.
            m.roundMaxScore = 4;
        });
        PlayerLivePanel panel = Panel(0);
        PlayerColorPalette palette = Setup(0).colorPalette;
        Assert.True(panel.IdolSlider.gameObject.activeSelf);
        Assert.False(panel.scoreText.gameObject.activeSelf);

        Send("server DralaLioEvent_AddScore 0 1");
        Assert.Equal(0.25f, panel.IdolSlider.value);
        Assert.Equal(0.25f, RuntimeManager.GlobalParameters["Idol Gauge Fill"]);
        Assert.Equal(1, Played(panel.idolSound.Path));

        Send("server Idol_Picked_Up 0", 15);
        // While the idol is held the background brightens by a factor of 1.3 and the fill leaves
        // its palette colour, on the holder's panel only.
        Assert.Equal(palette.idolBG * 1.3f, panel.IdolSliderBG.color);
        Assert.NotEqual(palette.idolFill, panel.IdolSliderFill.color);
        Assert.Equal(palette.idolBG, Panel(1).IdolSliderBG.color);
        Send("server Idol_Droped 0", 15);
        Assert.Equal(palette.idolBG, panel.IdolSliderBG.color);
        Assert.Equal(palette.idolFill, panel.IdolSliderFill.color);
    }

    [Fact]
    public void H3_AbovePlayerMessagesShowOneAfterAnother()
    {
        Open();
        PlayerModifierCanvas canvas = LevelManagerClient.Instance.Players[0].PlayerItem.PlayerModifierCanvas;
        ModifierData snail = ModifierDataInventory.Instance.ModifiersPerType[ModifierDataType.RocketSnail];

        // The first two messages are queued without frames in between, and the third line's frame
        // shows the first of them.
        session.Run("server DralaLioEvent_DisplayAddScore 0 2");
        session.Run("server PlayerModifierCanvas_ModifierMessage 0 RocketSnail true");
        Send("server ActionEventData 0 0");
        PlayerModifierIcon shown = Assert.Single(canvas.currentMessage);
        Assert.Equal("+2", shown.text.text);
        Assert.True(shown.text.enabled);

        // About 55 frames (1.1 s) per message: after each such wait the next queued message is the
        // only one on the canvas.
        Run(55);
        shown = Assert.Single(canvas.currentMessage);
        Assert.True(shown.iconSprite.enabled);
        Assert.Same(snail.modifierIcon, shown.iconSprite.sprite);
        // The snail's trigger sound plays once, when its message shows.
        Assert.Equal(1, Played(snail.triggerSound));

        Run(55);
        Assert.Equal("0", Assert.Single(canvas.currentMessage).text.text);
        Run(55);
        // After the last message, both the canvas icons and the queue are empty.
        Assert.Empty(canvas.GetComponentsInChildren<PlayerModifierIcon>());
        Assert.Empty(canvas.stack);
    }

    [Fact]
    public void H4_RoundClockCountsDownOnTheLedScreenAndTurnsRedAtTenSeconds()
    {
        Open(mode: m =>
        {
            m.gameDuration = 11f;
            // An 11 s round with the timer shown at 0.5 keeps the clock hidden at first; it
            // appears within 10 frames, reading "11".
            m.showTimerAt = 0.5f;
        });
        UICountDown countDown = UICountDown.Instance;
        TextMeshProUGUI clock = countDown.clock;
        Assert.Same(LedScreenManager.Instance.CountdownText, clock);
        Assert.False(clock.gameObject.activeInHierarchy);

        Run(10);
        Assert.True(clock.gameObject.activeInHierarchy);
        Assert.Equal("11", clock.text);
        Assert.Equal(countDown.BaseColor, clock.color);
        // The near-end sound has not played yet, because the clock is still above ten.
        Assert.Equal(0, Played(countDown.countdownNearEndSoundEvent));

        Run(25);
        Assert.Equal("10", clock.text);
        Assert.Equal(Color.red, clock.color);
        // At "10" the clock turns red and the near-end sound plays once.
        Assert.Equal(1, Played(countDown.countdownNearEndSoundEvent));
    }

    [Fact]
    public void H4_RoundClockEndsOnceAndModesWithoutATimerPutItAway()
    {
        Heard heard = new Heard();
        Open(mode: m => m.gameDuration = 1f);
        // Registered after Open, so only events from the next 40 frames count; the 1 s round ends
        // within them.
        MMEventManager.AddListener(heard);
        Assert.Empty(heard.Events);
        Run(40);
        // TimerEnded arrives exactly once, and the countdown coroutine is cleared afterwards.
        Assert.Single(heard.Events, DralaLioEventTypes.TimerEnded);
        Assert.Null(UICountDown.Instance.countDownCoroutine);

        // With a score limit as the end condition, the countdown object is deactivated and no
        // coroutine runs.
        Open(mode: m => m.endCondition = EndCondition.ScoreLimit);
        Assert.False(UICountDown.Instance.gameObject.activeSelf);
        Assert.Null(UICountDown.Instance.countDownCoroutine);
    }

    [Fact]
    public void H5_IntroPanelsFollowTheRoomStateAndTheTipsTheCountdown()
    {
        // Tips 1 s apart: the aim tip 0.5 s into the countdown, the roll and kick tips 1 and 2 s later.
        Open(mode: m => CanvasTutorial.Instance.timeBetweenReveals = 1f);
        UIManager ui = UIManager.Instance;
        CanvasTutorial tips = CanvasTutorial.Instance;

        Run(10);
        // Before the tutorial fight only the "and now" text shows; StartTutoFight then hides it.
        Assert.True(tips.andNowText.gameObject.activeSelf);
        Assert.False(tips.rollText.gameObject.activeSelf);
        Send("server StartTutoFight", 20);
        Assert.False(tips.andNowText.gameObject.activeSelf);

        // The room states follow in order: postcard in, waiting for the host, postcard out, game
        // description, controls and game start, each with its own panel.
        Send("server UpdateState PostCardIn");
        Assert.True(ui.transparentBackground.gameObject.activeSelf);
        Assert.Equal(1, Played("event:/ModePostcard/flipPostcard"));
        Send("server UpdateState HostWaitingInput", 20);
        Assert.True(ui.transparentBackground.pressA.activeSelf);
        Assert.Equal(Vector3.one, ui.transparentBackground.pressA.transform.localScale);
        Send("server UpdateState PostCardOut");
        Assert.False(ui.transparentBackground.pressA.activeSelf);

        Send("server UpdateState GameDescription", 20);
        Assert.Equal(Vector3.zero, UnityEngine.Object.FindObjectOfType<PostCardLoadingScreen>().transform.localScale);
        Assert.True(ui.gameControls.gameObject.activeSelf);
        Assert.Equal(Vector3.one, ui.gameControls.descriptionElements.transform.localScale);
        Assert.False(ui.gameControls.pressA.activeSelf);
        Send("server UpdateState Controls");
        Assert.True(ui.gameControls.pressA.activeSelf);
        Send("server UpdateState GameStart");
        Assert.False(ui.gameControls.gameObject.activeSelf);
        Assert.False(ui.transparentBackground.gameObject.activeSelf);
        // The press sound plays once over the whole sequence of transitions.
        Assert.Equal(1, Played(ui.uiPressed.Path));

        UIGameStart intro = ui.startGameCanvas.GetComponent<UIGameStart>();
        Send("server UpdateState IntroCinematic");
        Assert.True(ui.startGameCanvas.activeSelf);
        Assert.True(Field<Transform>(intro, "readyHolder").gameObject.activeSelf);
        // 65 frames (1.3 s) move the intro from ready to go, and the ready-go sound has played
        // three times by then.
        Run(65);
        Assert.False(Field<Transform>(intro, "readyHolder").gameObject.activeSelf);
        Assert.True(Field<Transform>(intro, "goHolder").gameObject.activeSelf);
        Assert.Equal(3, Played(intro.readyGoSoundEvent));

        Assert.False(ui.GoldenGoalCanvas.activeSelf);
        Send("server LedPanel_GoldenGoal");
        Assert.True(ui.GoldenGoalCanvas.activeSelf);

        // The fight started: the later tips never came.
        Assert.False(tips.rollText.gameObject.activeSelf);
        Assert.False(tips.kickText.gameObject.activeSelf);
    }

    [Fact]
    public void H6_PauseStopsTimeKeepsTheSettingsAndResumesAfterACountdown()
    {
        Open();
        PauseManager pause = UIManager.Instance.pauseCanvas;
        // The resume countdown text is private to the UI manager, so it is read by reflection.
        TextMeshProUGUI countdown = Field<TextMeshProUGUI>(UIManager.Instance, "countdownText");

        Send("pause");
        Assert.Equal(0f, Time.timeScale);
        Assert.True(pause.gameObject.activeSelf);
        // Captured while paused, so later checks can prove the round clock stays still during the
        // pause.
        float left = UICountDown.Instance.GetCurrentDuration();

        // Down to Options, A, then the music slider one step right and its mute button.
        Send("1 move 0 -1");
        // Going back to neutral between moves makes each stick push a single menu step.
        Send("1 move 0 0");
        Send("1 a", 15);
        Assert.Same(pause.musicSlider.gameObject, EventSystem.current.currentSelectedGameObject);
        Send("1 move 1 0");
        Send("1 move 0 0");
        Assert.Equal(1f, pause.musicSlider.value);
        Assert.Equal(2f, RuntimeManager.GlobalParameters["Music Volume"]);
        // The third button mutes the music: the pref becomes 2 and the global mute parameter 1.
        Send("1 third");
        Assert.Equal(2, PlayerPrefs.GetInt("MusicEnable"));
        Assert.Equal(1f, RuntimeManager.GlobalParameters["Music Mute"]);
        // Changing settings did not move the round clock.
        Assert.Equal(left, UICountDown.Instance.GetCurrentDuration());

        Send("pause");
        Assert.False(pause.gameObject.activeSelf);
        // Closing the menu starts a countdown from "3". After 60 frames it reads "2" and time is
        // still stopped; only after 100 more does the scale return to 1.
        Assert.Equal("3", countdown.text);
        Run(60);
        Assert.Equal("2", countdown.text);
        Assert.Equal(0f, Time.timeScale);
        Run(100);
        Assert.Equal(1f, Time.timeScale);
        Assert.True(UICountDown.Instance.GetCurrentDuration() < left);

        // Reopened, the menu shows the music as muted.
        Send("pause");
        // When the menu is reopened it reads the saved settings: the music block shows, the
        // effects block does not.
        Assert.True(Field<Image>(pause, "blockMusic").gameObject.activeSelf);
        Assert.False(Field<Image>(pause, "blockSFX").gameObject.activeSelf);
    }

    [Fact]
    public void H6_PauseWaitsForTheGameAndClosesAtOnceOutsideIt()
    {
        session = new Session(TextWriter.Null);
        // Ten frames in, the game has not started, so pause is ignored and time runs at full
        // speed.
        Run(10);
        Send("pause");
        Assert.False(UIManager.Instance.pauseCanvas.gameObject.activeSelf);
        Assert.Equal(1f, Time.timeScale);

        Run(30);
        Send("pause");
        Assert.Equal(0f, Time.timeScale);
        // After the match is over, pause closes at once with no countdown text; time runs at 0.5
        // for a moment and is back to 1 within 15 frames.
        Send("server UpdateState MatchOver");
        Send("pause");
        Assert.False(UIManager.Instance.pauseCanvas.gameObject.activeSelf);
        Assert.Equal(0.5f, Time.timeScale);
        Assert.Equal("", Field<TextMeshProUGUI>(UIManager.Instance, "countdownText").text);
        Run(15);
        Assert.Equal(1f, Time.timeScale);
    }

    [Fact]
    public void H6_StoredMuteSettingsHoldWhenTheNextLevelStarts()
    {
        Open();
        Assert.False(SoundManagerDralaLio.Instance.soundPlayer.mute);
        Assert.Equal(0f, RuntimeManager.GlobalParameters["Music Mute"]);
        // The mute prefs are written before the next level loads, which reads them at its start.
        PlayerPrefs.SetInt("MusicEnable", 2);
        PlayerPrefs.SetInt("SFXEnable", 2);

        SceneManager.LoadScene(Level.Arena);
        Run(40);

        Assert.True(SoundManagerDralaLio.Instance.soundPlayer.mute);
        Assert.Equal(1f, RuntimeManager.GlobalParameters["Music Mute"]);
        Send("server UpdateState GameStart");
        // With the stored mute settings in force, no press sound is recorded at game start.
        Assert.Equal(0, Played(UIManager.Instance.uiPressed.Path));
    }

    [Fact]
    public void TeamPanelsInterleaveMembersWithLivesOrShowOneScorePanelPerTeam()
    {
        // In team play with lives, each player keeps a panel in slot order, tinted with the team
        // colour.
        Open(4, m => m.multiplayerType = MultiplayerType.Team);
        for (int slot = 0; slot < 4; slot++)
        {
            Assert.Equal(slot, Panel(slot).playerId);
            Assert.Equal(Setup(slot).teamSetupData.color, Panel(slot).background.color);
            Assert.False(Panel(slot).IdolSlider.gameObject.activeSelf);
        }

        // Without lives, only one score panel per team exists, in slots 0 and 1; it carries the
        // team id and a playerId of -1.
        Open(4, m =>
        {
            m.multiplayerType = MultiplayerType.Team;
            m.playerHasLives = false;
        });
        Assert.Null(Panel(2));
        Assert.Null(Panel(3));
        for (int team = 0; team < 2; team++)
        {
            Assert.Equal(-1, Panel(team).playerId);
            Assert.Equal(Setup(team).teamSetupData.teamId, Panel(team).teamId);
            Assert.Equal(Setup(team).teamSetupData.color * 1.3f, Panel(team).scoreText.color);
        }
        // Player 2 scores and panel 0 shows it, because the team ids checked above place players 0
        // and 2 on the same team.
        Send("server DralaLioEvent_AddScore 2 3", 20);
        Assert.Equal("3", Panel(0).scoreText.text);
        Assert.Equal("", Panel(1).scoreText.text);
    }

    [Fact]
    public void RoundPointsLightUpToTheTotalAndMoveToAGridPastTwo()
    {
        // With rounds and no lives, the round maximum of 3 builds three round points in the grid
        // at scale 0.2, and the lives and score are hidden.
        Open(mode: m =>
        {
            m.playerHasLives = false;
            m.hasMultipleRounds = true;
            m.roundMaxScore = 3;
        });
        PlayerLivePanel panel = Panel(0);
        Assert.Equal(3, panel.roundPoints.Count);
        Assert.All(panel.roundPoints, point =>
        {
            Assert.Same(panel.roundPointHolderGrid.transform, point.transform.parent);
            Assert.Equal(Vector3.one * 0.2f, point.transform.localScale);
        });
        Assert.False(panel.livesHolder.activeSelf);
        Assert.False(panel.scoreText.gameObject.activeSelf);

        Send("server DralaLioEvent_AddScore 0 2", 20);
        // Two points light the first two round points, in order, on the scoring player's panel
        // only.
        Assert.Equal(new[] { true, true, false }, panel.roundPoints.Select(p => p.activated));
        Assert.All(Panel(1).roundPoints, p => Assert.False(p.activated));
    }
}
