/*
 * Drives a scripted Session frame by frame, feeding it server lines and player input, and checks
 * what the client shows and plays: the scoreboard on the HUD and its LED screen copy, the mode
 * vote, the crown, the special-rule hooks and the hot potato events. Each test builds a fresh
 * session, usually through Start, which leaves the level in GameOn. Run then sends one optional
 * line and advances fixed 0.02 s frames. The session and log fields are shared by these helpers,
 * and every Run fails the test if the log mentions an exception.
 */
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using DralaLio.SpecialRules;
using DralaLio.UI;
using Example;
using FMODUnity;
using MoreMountains.Tools;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

// Scoreboard and mode vote (S1, S2), special rules and the hot potato (R1, R2).
public class ScoreRulesTests : EngineTest
{
    /// <summary>
    /// Replaced by each Start or by a test that builds its own session; every line and frame goes
    /// through it.
    /// </summary>
    private Session session;
    /// <summary>
    /// The writer the session logs into; Run scans all of it after each batch, so an exception
    /// logged earlier fails every later Run too.
    /// </summary>
    private StringWriter log;

    // The level from the start (optionally in the hot potato mode), run until the game is on.
    private LevelManagerClient Start(bool hotPotato = false)
    {
        // The flag is static, so it is set only while the session is built and cleared in finally,
        // even when construction throws, so later sessions do not start in the hot potato mode.
        ScoreRules.StartInHotPotato = hotPotato;
        try
        {
            session = new Session(log = new StringWriter());
        }
        finally
        {
            ScoreRules.StartInHotPotato = false;
        }
        // Sixty frames of 0.02 s are 1.2 s of game time, long enough for the level to reach
        // GameOn.
        Run(60);
        Assert.Equal(GameState.GameOn, LevelManagerClient.Instance.State.Value);
        return LevelManagerClient.Instance;
    }

    /// <summary>
    /// Sends the line first and only then advances the frames, so the log check covers both what
    /// the line did and what followed.
    /// </summary>
    private void Run(int frames, string line = null)
    {
        if (line != null)
        {
            session.Run(line);
        }
        for (int i = 0; i < frames; i++)
        {
            // A fixed step keeps frame counts tied to game time: 100 frames are always 2 s.
            session.Frame(0.02f);
        }
        Assert.DoesNotContain("exception", log.ToString());
    }

    /// <summary>
    /// Compares against the recorded FMOD calls by their text, which starts with the verb, such as
    /// "play", "start" or "stop", then the event path.
    /// </summary>
    private static bool Played(string what) => RuntimeManager.Played.Any(p => p.ToString() == what);

    /// <summary>
    /// Single throws when no panel or more than one has the id, so a missing or duplicated panel
    /// also fails the test.
    /// </summary>
    private static PlayerScorePanel Panel(ScorePanelManager scores, byte id) => scores.scorePanelHolder.playerPanel.Single(p => p.playerId == id);

    /// <summary>
    /// Keeps only crown gains and losses, each as the event type and its first object, for example
    /// "GainCrown 1".
    /// </summary>
    private class Recorder : MMEventListener<DralaLioClientEvent>
    {
        public readonly List<string> Heard = new List<string>();

        public void OnMMEvent(DralaLioClientEvent e)
        {
            if (e.EventType == DralaLioEventTypes.GainCrown || e.EventType == DralaLioEventTypes.LoseCrown)
            {
                Heard.Add(e.EventType + " " + e.Objects[0]);
            }
        }
    }

    /// <summary>
    /// A client rule that records each hook in the order it is called; OnInit still calls the base
    /// so the rule is set up as usual.
    /// </summary>
    public class RecordingRules : SpecialRulesData_Client
    {
        public readonly List<string> Calls = new List<string>();
        public override void OnInit(SpecialRulesManager_Client manager, LevelManagerClient level) { base.OnInit(manager, level); Calls.Add("Init"); }
        public override void OnSpawnCompleted() => Calls.Add("SpawnCompleted");
        public override void OnStart() => Calls.Add("Start");
        public override void OnPlayerActivated() => Calls.Add("PlayerActivated");
        public override void OnTick() => Calls.Add("Tick");
        public override void OnEnd() => Calls.Add("End");
        public override void OnTimeOut() => Calls.Add("TimeOut");
    }

    [Fact]
    public void S1_RoundPointsAreAddedRankByRankThenTheBoardIsRevealedAndAPressLeaves()
    {
        LevelManagerClient level = Start();
        ScorePanelManager hud = ScorePanelManager.Instance;
        ScorePanelManager led = ScorePanelManager.LedScreenScorePanelManager;
        Assert.NotSame(hud, led);
        // The LED panels start at zero scale and only appear once the scoreboard is revealed.
        Assert.Equal(Vector3.zero, Panel(led, 0).transform.lossyScale);

        Run(2, "server DralaLioEvent_ScoreCalculated");
        Assert.True(hud.holder.activeSelf && led.holder.activeSelf);

        // "0:1,1:3" gives player 0 one point and player 1 three; after 4 s both boards show 1 and
        // 3, player 1 ranks first, moves above player 0 and comes first in the panel list.
        Run(200, "server UpdateScore 0:1,1:3 RoundCalcul");
        foreach (ScorePanelManager scores in new[] { hud, led })
        {
            Assert.Equal(new[] { 1, 3 }, new[] { Panel(scores, 0).score, Panel(scores, 1).score });
            Assert.Equal("2nd", Panel(scores, 0).MyPlayerToken.RankDisplayText.text);
            Assert.Equal("1st", Panel(scores, 1).MyPlayerToken.RankDisplayText.text);
            Assert.Equal(new byte[] { 1, 0 }, scores.scorePanelHolder.playerPanel.Select(p => p.playerId));
            Assert.True(Panel(scores, 1).transform.localPosition.y > Panel(scores, 0).transform.localPosition.y);
            Assert.Equal(Vector3.one, scores.holder.transform.localScale);
            Assert.NotEqual(Panel(scores, 0).background.color, Panel(scores, 1).background.color);
        }
        // The scripted server has been asked for the next round once, after this single round.
        Assert.Equal(1, session.Server.NextRoundCount);

        Run(100, "server UpdateState LevelChangeCountdown");
        // Four reveal sounds in all, as many as there are panels on the two boards.
        Assert.Equal(4, RuntimeManager.Played.Count(p => p.ToString() == "play event:/PlayerScorePanel/revealSound"));
        // Only the leader, player 1, shows a full-size crown.
        Assert.Equal(Vector3.one, Panel(hud, 1).MyPlayerToken.crown.transform.localScale);
        Assert.Equal(Vector3.zero, Panel(hud, 0).MyPlayerToken.crown.transform.localScale);

        Run(2, "server UpdateState WaitingPressToLeaveRound");
        Assert.True(hud.scorePanelPressA.activeSelf && led.scorePanelPressA.activeSelf);
        // After 15 more frames the prompt on the LED screen has grown to full size.
        Run(15);
        Assert.Equal(Vector3.one, led.scorePanelPressA.transform.localScale);
        Assert.True(level.waitForPressA);
        // A line starting with a player number is that player's input: player one presses A, which
        // clears the wait and plays the press sound.
        Run(2, "1 a");
        Assert.False(level.waitForPressA);
        Assert.True(Played("play event:/UIManager/uiPressed"));
    }

    [Fact]
    public void InATieBreakerPointsPastTheLastExtraDotStopOnIt()
    {
        // Built directly rather than through Start so the tie-breaker line reaches the client
        // after one frame, before the level has run.
        session = new Session(log = new StringWriter());
        session.Frame(0.02f);
        session.Run("server UpdateIsTieBreaker 1 0,1");
        Run(60);
        // The goal is dot 5 and a tie-breaker adds three more (the last is dot 8): nine points go past it without a throw.
        Run(300, "server UpdateScore 0:0,1:9 RoundCalcul");
        Assert.Equal(9, Panel(ScorePanelManager.Instance, 1).score);
    }

    [Fact]
    public void S2_VotesArePlacedTheWinnerIsFlashedAndTheVotedLevelIsBuilt()
    {
        Start();
        ScorePanelManager led = ScorePanelManager.LedScreenScorePanelManager;

        // Option indices 0, 1 and 2 are shown as Duel, Sumo and Goalie on both boards.
        Run(100, "server ShowVoteEvent 0,1,2");
        GameModeVoteManager vote = led.gameModeVoteManager;
        Assert.True(vote.gameObject.activeSelf && ScorePanelManager.Instance.gameModeVoteManager.gameObject.activeSelf);
        Assert.Equal(new[] { "Duel", "Sumo", "Goalie" }, vote.options.Select(o => o.gameModeTitle.text));
        Assert.All(vote.options, o => Assert.Equal(Vector3.one, o.transform.localScale));
        // Six reveal sounds: three options on each of the two boards.
        Assert.Equal(6, RuntimeManager.Played.Count(p => p.ToString() == "play event:/GameModeVoteManager/voteRevealSound"));

        // A vote from a player who is not there is counted too, on both boards.
        Run(2, "server UpdateVote 1:0|1|7");
        // Option 1 gets one vote marker for each listed player, 0, 1 and 7, so three children.
        Assert.Equal(3, vote.options[1].voteHolder.transform.childCount);
        Assert.Equal(3, ScorePanelManager.Instance.gameModeVoteManager.options[1].voteHolder.transform.childCount);
        Assert.Equal(0, vote.options[0].voteHolder.transform.childCount);

        // The chosen mode is applied to the game type and the match info at once, and option 1's
        // highlight is shown, before the scene changes.
        Run(10, "server NextModeVote 1 Sumo 0,1 0");
        Assert.Equal("Sumo", GameType.Instance.gameModeData.name);
        Assert.Equal("Sumo", MatchInfoHolder.Instance.GetMatchInfo().SceneName);
        Assert.True(Played("play event:/GameModeVoteManager/voteValidatedSound"));
        Assert.True(vote.options[1].backgroundColor.gameObject.activeSelf);

        // After 80 more frames the Sumo scene is loaded and its level is back in GameOn with
        // Sumo's mode data.
        Run(80);
        Assert.Equal("Sumo", SceneManager.GetActiveScene().name);
        Assert.Equal(GameState.GameOn, LevelManagerClient.Instance.State.Value);
        Assert.Equal("Sumo", LevelManagerClient.Instance.GameModeData.name);
    }

    [Fact]
    public void R1_HotPotatoRulesStartWithTheGameAndEndWithTheMatch()
    {
        Start(hotPotato: true);
        // Searched with inactive objects included, so the test can also see it being hidden later.
        JinxedScreenUI icons = LedScreenManager.Instance.mainDisplayCanvas.GetComponentInChildren<JinxedScreenUI>(true);
        Assert.True(icons.gameObject.activeSelf);
        Assert.True(UIManager.Instance.hotPotato.gameObject.activeSelf);
        Assert.False(LedScreenManager.Instance.dralaLioLogo.activeSelf);
        // The pass parameter starts at 0 and the start countdown plays no sound in this mode.
        Assert.Equal(0f, RuntimeManager.GlobalParameters["hotPotatoPass"]);
        Assert.False(UICountDown.Instance.playSound);

        // Ending the match hides the curse icons on the LED screen.
        Run(2, "server UpdateState MatchOver");
        Assert.False(icons.gameObject.activeSelf);
    }

    [Fact]
    public void R2_TheCursePassesWithZapStrikeTimerAndGhost()
    {
        LevelManagerClient level = Start(hotPotato: true);
        PlayerItemClient one = level.Players[0].PlayerItem, two = level.Players[1].PlayerItem;

        // A 12 s strike timer shows the countdown with "12".
        Run(1, "server HotPotato_StartNewStrikeTimer 12");
        Assert.True(UICountDown.Instance.gameObject.activeSelf);
        Assert.Equal("12", UICountDown.Instance.clock.text);
        // After 96 frames (1.92 s) the timer sound has not started; by 106 frames (2.12 s) it has,
        // while the countdown's own near-end sound stays silent.
        Run(95);
        Assert.False(Played("start event:/HotPotatoSpecialRules_Client/timerSoundEvent"));
        Run(10);
        Assert.True(Played("start event:/HotPotatoSpecialRules_Client/timerSoundEvent"));
        Assert.False(Played("start event:/UICountDown/countdownNearEndSoundEvent"));

        // Cursing player 0 shows both icons, with player 0's icon on the left and in the UI,
        // starts its static effect and plays the pass sound and starts the curse loop.
        Run(1, "server HotPotato_AddModifier 0");
        JinxedScreenUI icons = LedScreenManager.Instance.mainDisplayCanvas.GetComponentInChildren<JinxedScreenUI>();
        Assert.True(icons.leftIcon.gameObject.activeSelf && icons.rightIcon.gameObject.activeSelf);
        Assert.Same(one.Player.SetupData.Icon, icons.leftIcon.sprite);
        Assert.Same(one.Player.SetupData.Icon, UIManager.Instance.hotPotato.icon.sprite);
        Assert.True(one.PlayerFXManager.hotPotatoStatic.isPlaying);
        Assert.True(Played("play event:/HotPotatoPlayerModifierData/passThePotatoSoundEvent"));
        Assert.True(Played("start event:/HotPotatoPlayerModifierData/hotPotatoSoundEvent"));

        // The zap aims at player two's transform and is placed at (1, 0, 0).
        Run(1, "server HotPotato_HandleToClosestPlayer -1,0,0 1");
        StaticZap zap = Object.FindObjectOfType<StaticZap>();
        Assert.Same(two.transform, zap.target);
        Assert.Equal(new Vector3(1f, 0f, 0f), zap.transform.position);

        // Lifting the curse from player 0 stops its static effect and its curse loop.
        Run(1, "server HotPotato_RemoveModifier 0");
        Assert.False(one.PlayerFXManager.hotPotatoStatic.isPlaying);
        Assert.True(Played("stop event:/HotPotatoPlayerModifierData/hotPotatoSoundEvent"));

        // The lightning follows player two and is placed 0.05 up in y at (3, 0.05, 0), with the
        // strike sound.
        Run(1, "server HotPotato_StrikeAndDelayDeath 1");
        LightningFollow lightning = Object.FindObjectOfType<LightningFollow>();
        Assert.Same(two.transform, lightning.target);
        Assert.Equal(new Vector3(3f, 0.05f, 0f), lightning.transform.position);
        Assert.True(Played("play event:/HotPotatoSpecialRules_Client/strikeSoundEvent"));

        // The server puts the ghost pickable (type JinxGhost, id 64) in its snapshots before it shows it.
        Run(10, "server Pickable 64 0,1,0");
        // The ghost shown for player 0 shows its model, targets player one's item and plays its
        // spawn sound.
        Run(2, "server HotPotato_ShowGhost 0");
        JinxGhostClient ghost = Object.FindObjectOfType<JinxGhostClient>();
        Assert.True(ghost.model.activeSelf);
        Assert.Same(one, ghost.target);
        Assert.True(Played("play event:/JinxGhostClient/spawnSound"));
        // The ghost's model flies to its target and the chase ends there.
        ghost.animationSpeed = 10f;
        // Steps the coroutine by hand; the 500-step cap keeps a chase that never ends from hanging
        // the test, and steps under 500 proves it finished.
        IEnumerator chase = ghost.ZoomToTarget();
        int steps = 0;
        while (steps < 500 && chase.MoveNext())
        {
            steps++;
        }
        Assert.True(steps < 500);
        Assert.True(Vector3.Distance(ghost.model.transform.position, one.transform.position) <= 0.5f);
        // Hiding the ghost hides its model and plays the haunt sound.
        Run(2, "server HotPotato_HideGhost");
        Assert.False(ghost.model.activeSelf);
        Assert.True(Played("play event:/JinxGhostClient/hauntSound"));
    }

    [Fact]
    public void TheCrownFollowsTheSoleLeaderAcrossRoundsAndATieTakesItAway()
    {
        Start();
        Recorder recorder = new Recorder();
        // Registered before the rounds so every crown change is recorded.
        MMEventManager.AddListener(recorder);

        // Round points are added up: totals go 1 to 3, then 5 to 3, so player 1 gains the crown
        // and then loses it to player 0.
        Run(200, "server UpdateScore 0:1,1:3 RoundCalcul");
        Run(250, "server UpdateScore 0:4,1:0 RoundCalcul");
        Assert.Equal(new[] { Vector3.one, Vector3.zero }, new byte[] { 0, 1 }.Select(id => Panel(ScorePanelManager.Instance, id).MyPlayerToken.crown.transform.localScale));
        // Two more points for player 1 make it 5 to 5, a tie, so player 0 loses the crown and
        // nobody gains it.
        Run(150, "server UpdateScore 0:0,1:2 RoundCalcul");

        // Each change is heard twice: the HUD's scoreboard and the LED screen's copy.
        Assert.Equal(new[] { "GainCrown 1", "LoseCrown 1", "GainCrown 0", "LoseCrown 0" }, recorder.Heard.Distinct());
        // One next-round request for each of the three rounds.
        Assert.Equal(3, session.Server.NextRoundCount);
    }

    [Fact]
    public void WithoutVotesTheCountCyclesTheOptionsAndStillLoadsTheServersMode()
    {
        Start();
        Run(100, "server ShowVoteEvent 0,1,2");
        // With no vote cast, no vote sound plays, yet the choice is still validated and the
        // server's mode, Goalie, is loaded.
        Run(80, "server NextModeVote 2 Goalie 0,1 255");
        Assert.Equal(0, RuntimeManager.Played.Count(p => p.ToString() == "play event:/GameModeVoteManager/voteSound"));
        Assert.True(Played("play event:/GameModeVoteManager/voteValidatedSound"));
        Assert.Equal("Goalie", SceneManager.GetActiveScene().name);
        Assert.Equal("Goalie", LevelManagerClient.Instance.GameModeData.name);
    }

    [Fact]
    public void RuleHooksRunInTheLevelsOrderAndTimeOutWhenTheClockRunsOut()
    {
        // Built directly so the recording rule joins the mode's special rules before the level's
        // first frame.
        session = new Session(log = new StringWriter());
        RecordingRules rules = ScriptableObject.CreateInstance<RecordingRules>();
        GameType.Instance.gameModeData.specialRulesClient.Add(rules);
        Run(60);
        // Init, then spawn completion, then one activation for each of the two players, and Start
        // last.
        Assert.Equal(new[] { "Init", "SpawnCompleted", "PlayerActivated", "PlayerActivated", "Start" }, rules.Calls);

        // A 0.1 s countdown runs out within the next 10 frames (0.2 s), which calls OnTimeOut;
        // ending the match then calls OnEnd.
        UICountDown.Instance.gameObject.SetActive(true);
        UICountDown.Instance.SetDuration(0.1f);
        UICountDown.Instance.StartCountDown();
        Run(10);
        Run(2, "server UpdateState MatchOver");
        // Skips the five start-up calls checked above.
        Assert.Equal(new[] { "TimeOut", "End" }, rules.Calls.Skip(5));
    }

    [Fact]
    public void HotPotatoEventsAreIgnoredOutsideItsModeAndForUnknownPlayers()
    {
        // Outside the hot potato mode, none of these lines plays a sound or spawns lightning.
        Start();
        int sounds = RuntimeManager.Played.Count;
        foreach (string line in new[] { "HotPotato_StartNewStrikeTimer 5", "HotPotato_AddModifier 0", "HotPotato_StrikeAndDelayDeath 0", "HotPotato_ShowGhost 0", "HotPotato_HideGhost" })
        {
            Run(1, "server " + line);
        }
        Assert.Equal(sounds, RuntimeManager.Played.Count);
        Assert.Null(Object.FindObjectOfType<LightningFollow>());

        // Start replaces the session and the log; in the hot potato mode, lines for player 7, who
        // is not in the game, play nothing and spawn no zap.
        Start(hotPotato: true);
        sounds = RuntimeManager.Played.Count;
        foreach (string line in new[] { "HotPotato_AddModifier 7", "HotPotato_StrikeAndDelayDeath 7", "HotPotato_HandleToClosestPlayer 0,0,0 7", "HotPotato_RemoveModifier 7", "HotPotato_ShowGhost 7" })
        {
            Run(1, "server " + line);
        }
        Assert.Equal(sounds, RuntimeManager.Played.Count);
        Assert.Null(Object.FindObjectOfType<StaticZap>());
    }
}
