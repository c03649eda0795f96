/*
 * Drives the example level's arena props by text events and checks the scene they leave. xUnit
 * builds a fresh instance per test, so each test gets a new Session from the constructor. It opens
 * that session with Open, then alternates Send, which hands a line to session.Server, with Run,
 * which advances time in 0.02 s frames. Many assertions follow a Send with no frame in between, so
 * those handlers must act before Send returns, while timed effects are checked after a counted
 * number of frames. Named, Played and Led read scene components, the sound log and LED panel
 * materials.
 */
using System.IO;
using System.Linq;
using BrunoMikoski.AnimationSequencer;
using DralaLio.UI;
using Example;
using FMODUnity;
using UnityEngine;
using Xunit;

/// <summary>
/// The arena's props (jobs A1 to A5) in the example's level, driven by events sent through the server stand-in.
/// </summary>
public class ArenaTests : EngineTest
{
    private readonly Session session;

    public ArenaTests()
    {
        session = new Session(TextWriter.Null);
    }

    /// <summary>
    /// Fixed 0.02 s steps, so 50 frames make one second: Run(60) is 1.2 s and Run(160) is 3.2 s.
    /// </summary>
    private void Run(int frames)
    {
        for (int i = 0; i < frames; i++)
        {
            session.Frame(0.02f);
        }
    }

    private void Open()
    {
        // 40 frames, 0.8 s, carry the opening to GameOn; every test starts here so its events
        // reach a running game.
        Run(40);
        Assert.Equal(GameState.GameOn, LevelManagerClient.Instance.State.Value);
    }

    private void Send(string line)
    {
        session.Server.Send(line);
    }

    private static T Named<T>(string path) where T : Component
    {
        // Matches "parent/name" using the immediate parent only, or the bare name for a root
        // object, among active and inactive objects; Single throws when the path matches none or
        // several.
        return Object.FindObjectsOfType<T>(true).Single(c => (c.transform.parent ? c.transform.parent.name + "/" : "") + c.name == path);
    }

    private static bool Played(string action, string eventName)
    {
        // True when any logged entry has both this action and this event path.
        return RuntimeManager.Played.Any(s => s.Action == action && s.Event == eventName);
    }

    private static Material Led(string path)
    {
        // The panel's LED material is the second slot of the first MeshRenderer below it; Glitch,
        // Seed and Resolution are read from there.
        return Named<LedPanel>(path).GetComponentInChildren<MeshRenderer>().materials[1];
    }

    [Fact]
    public void TileShakesFallsAndIsBackOnTheNextGame()
    {
        Open();
        FloorTileClient tile = FloorManagerClient.Instance.FloorTiles[2];
        Vector3 place = tile.transform.position;

        // Only tile 2 is named, so its shake and blink start while tile 1 stays still.
        Send("Tile_StartFalling 2");
        Run(5);
        Assert.True(tile.shakeAnimation.IsPlaying);
        Assert.True(tile.blinkSequence.IsPlaying);
        Assert.False(FloorManagerClient.Instance.FloorTiles[1].shakeAnimation.IsPlaying);

        Send("Tile_Fell 2");
        // 60 frames, 1.2 s, after Tile_Fell the tile has been deactivated.
        Run(60);
        Assert.False(tile.gameObject.activeSelf);

        // StartGame restores the tile at once: it is active, not shaking, and back at the position
        // saved before it fell.
        Send("UpdateState StartGame");
        Assert.True(tile.gameObject.activeSelf);
        Assert.False(tile.shakeAnimation.IsPlaying);
        Assert.Equal(place, tile.transform.position);
    }

    [Fact]
    public void TrapDoorOpensAndClosesAndButtonSoundsOnlyWhenPressed()
    {
        Open();
        Animator door = Object.FindObjectOfType<TrapDoorClient>().GetComponentInChildren<Animator>();
        Animator button = Object.FindObjectOfType<ButtonControllerClient>().GetComponentInChildren<Animator>();

        // With 0 1 the door's Closed flag is set and the closed sound plays; 0 0 clears it and
        // plays the open sound.
        Send("TrapDoor_UpdateState 0 1");
        Assert.True(door.GetBool("Closed"));
        Assert.True(Played("play", "event:/TrapDoorClient/closedSound"));
        Send("TrapDoor_UpdateState 0 0");
        Assert.False(door.GetBool("Closed"));
        Assert.True(Played("play", "event:/TrapDoorClient/openSound"));

        Send("ButtonController_UpdateState 0 1");
        Assert.True(button.GetBool("Pressed"));
        // The activation sound is counted after the press and again after the release, and both
        // counts must be 1, so releasing plays nothing.
        int sounds = RuntimeManager.Played.Count(s => s.Event == "event:/ButtonControllerClient/activatedSound");
        Send("ButtonController_UpdateState 0 0");
        Assert.False(button.GetBool("Pressed"));
        Assert.Equal(1, sounds);
        Assert.Equal(sounds, RuntimeManager.Played.Count(s => s.Event == "event:/ButtonControllerClient/activatedSound"));
    }

    [Fact]
    public void HolesShowFlagHighlightBlinkBlockAndFall()
    {
        Open();
        HoleClient hole = LevelManagerClient.Instance.Holes[0];
        GameObject shield = hole.transform.Find("Signaler/Shield").gameObject;
        Assert.False(shield.activeSelf);

        Send("Hole_ShowFlag 0 1");
        // 70 frames, 1.4 s, after ShowFlag the flag is shown at about 0.57 x scale, compared to
        // two decimals.
        Run(70);
        Assert.True(hole.flag.activeSelf);
        Assert.Equal(0.57f, hole.flag.transform.localScale.x, 2);

        Send("Hole_GoalHighlight 0 1");
        Assert.True(hole.goalHighlight.activeSelf);
        Material highlight = hole.goalHighlight.GetComponentInChildren<MeshRenderer>().material;
        // Three frames after BlinkHole the highlight alpha is under 0.5; ten frames later, 0.26 s
        // in all, it is back to 1.
        Send("Hole_BlinkHole 0 2");
        Run(3);
        Assert.True(highlight.color.a < 0.5f);
        Run(10);
        Assert.Equal(1f, highlight.color.a, 3);

        Send("Hole_BlockHole 0 1");
        Assert.True(shield.activeSelf);
        Send("Hole_BlockHole 0 0");
        Assert.False(shield.activeSelf);

        // The fall starts the hole sound (logged as a start, not a one-shot play) and plays the
        // splash.
        Send("Hole_AnimateFall 0 1 1");
        Assert.True(Played("start", "event:/HoleClient/holeSoundEvent"));
        Assert.True(hole.splash.isPlaying);
    }

    [Fact]
    public void IdolSpawnsFromTheSnapshotSpinsAndIsPickedAndDropped()
    {
        Open();
        Send("Pickable 0 1,0,2");
        // The snapshot line gives x,y,z; five frames later the idol exists at exactly that point,
        // and a later line moves it the same way.
        Run(5);
        IdolClient idol = Assert.IsType<IdolClient>(LevelManagerClient.Instance.Pickables[0]);
        Assert.Equal(new Vector3(1f, 0f, 2f), idol.transform.position);
        Transform model = idol.transform.Find("modelHolder");
        float before = model.eulerAngles.y;
        Run(25);
        // 25 frames, 0.5 s, turn the model 45 degrees, a spin of 90 degrees per second, compared
        // to whole degrees.
        Assert.Equal(before + 45f, model.eulerAngles.y, 0);
        Send("Pickable 0 3,0,2");
        Run(5);
        Assert.Equal(new Vector3(3f, 0f, 2f), idol.transform.position);

        Send("Idol_Picked_Up 1");
        // Pick-up and drop set and clear picked as soon as they are sent.
        Assert.True(idol.picked);
        Send("Idol_Droped 1");
        Assert.False(idol.picked);
    }

    [Fact]
    public void LedPanelsGlitchNearAnImpactAndTheScreenShowsRulesAndWinner()
    {
        Open();
        // An impact at (-2,3,10) glitches only LedPanel1 of group 0 while its neighbour and group
        // 1 stay at 0, and 30 frames, 0.6 s, clear it.
        Send("LedPanelImpact 0 -2,3,10");
        Assert.Equal(1f, Led("LedPanelGroup0/LedPanel1").GetFloat("Glitch"));
        Assert.Equal(0f, Led("LedPanelGroup0/LedPanel2").GetFloat("Glitch"));
        Assert.Equal(0f, Led("LedPanelGroup1/LedPanel1").GetFloat("Glitch"));
        Run(30);
        Assert.Equal(0f, Led("LedPanelGroup0/LedPanel1").GetFloat("Glitch"));

        LedScreenManager screen = LedScreenManager.Instance;
        // The LED screen camera is expected at the CameraHook's position.
        Assert.Equal(Object.FindObjectOfType<CameraHook>().transform.position, Object.FindObjectOfType<LedScreenCamera>().transform.position);
        Send("LedPanel_ExtraTime");
        // The rule prefab is cloned under the main display canvas and hides the logo; after 3.2 s
        // it is hidden and the countdown shows with 9 to 10 s left.
        Assert.Equal("extraTime(Clone)", screen.rulePresentation.name);
        Assert.Same(screen.mainDisplayCanvas.transform, screen.rulePresentation.transform.parent);
        Assert.False(screen.dralaLioLogo.activeSelf);
        Run(160);
        Assert.False(screen.rulePresentation.gameObject.activeSelf);
        Assert.True(screen.CountdownText.gameObject.activeSelf);
        Assert.InRange(screen.CountdownCanvas.GetCurrentDuration(), 9f, 10f);

        Send("LedPanel_RainbowBall");
        Assert.Equal("rainbowBall(Clone)", screen.rulePresentation.name);
        Send("LedPanel_GoldenGoal");
        Assert.Equal("goldenGoal(Clone)", screen.rulePresentation.name);

        // A single winner id shows the solo icon with that player's setup icon and hides any rule
        // presentation.
        Send("DralaLioEvent_ShowWinnerScreen 1");
        Assert.True(screen.winnerCanvas.activeSelf);
        Assert.True(screen.soloWinnerIcon.gameObject.activeSelf);
        Assert.Same(LevelManagerClient.Instance.Players[1].SetupData.Icon, screen.soloWinnerIcon.sprite);
        Assert.False(screen.rulePresentation.gameObject.activeSelf);
    }

    [Fact]
    public void TileBlinkSpeedsUpThenStopsAndUnknownTilesAreIgnored()
    {
        Open();
        FloorTileClient tile = FloorManagerClient.Instance.FloorTiles[1];
        tile.blinkSequence.TryGetStepWithName("Delay", out AnimationStepBase delay);
        // Tile 9 is not a floor tile: this send must not throw or start any shake, as the last
        // assertion checks.
        Send("Tile_StartFalling 9");
        Send("Tile_StartFalling 1");
        // The blink delay starts at 0.4 s, is 0.3 by 1.4 s and 0.2 by 2.2 s; by 5.6 s the blink
        // coroutine has ended and its field is cleared.
        Assert.Equal(0.4f, delay.Duration);
        Run(70);
        Assert.Equal(0.3f, delay.Duration);
        Run(40);
        Assert.Equal(0.2f, delay.Duration);
        Assert.NotNull(tile.blinkCoroutine);
        Run(170);
        Assert.Null(tile.blinkCoroutine);
        Assert.All(FloorManagerClient.Instance.FloorTiles.Values.Where(t => t != tile), t => Assert.False(t.shakeAnimation.IsPlaying));
    }

    [Fact]
    public void OnlyAnUnshieldedHoleShowsTheScoreRingAndABlackHoleNoSplash()
    {
        Open();
        HoleClient hole = LevelManagerClient.Instance.Holes[0];
        // The ring is zeroed first, so a reset to Vector3.one shows the fall really restored it.
        hole.circleHolder.transform.localScale = Vector3.zero;
        Send("Hole_BlockHole 0 1");
        // While shielded, the fall leaves the ring hidden; unshielded, the same fall restores it
        // to full size.
        Send("Hole_AnimateFall 0 0 1");
        Assert.Equal(Vector3.zero, hole.circleHolder.transform.localScale);
        Send("Hole_BlockHole 0 0");
        Send("Hole_AnimateFall 0 0 1");
        Assert.Equal(Vector3.one, hole.circleHolder.transform.localScale);

        HoleClient black = LevelManagerClient.Instance.Holes[1];
        // A black hole gets neither the splash nor the ring.
        black.isBlackHole = true;
        black.circleHolder.transform.localScale = Vector3.zero;
        Send("Hole_AnimateFall 1 0 0");
        Assert.False(black.splash.isPlaying);
        Assert.Equal(Vector3.zero, black.circleHolder.transform.localScale);
        // Hole 7 is not in the level, and with no assertion this test only needs the send not to
        // throw.
        Send("Hole_ShowFlag 7 1");
    }

    [Fact]
    public void LedPanelShowsItsTexturesAtItsResolutionAndAGlitchHitAgainRunsItsFullTime()
    {
        Open();
        LedPanel panel = Named<LedPanel>("LedPanelGroup0/LedPanel1");
        Material led = Led("LedPanelGroup0/LedPanel1");
        // The default resolution is 137.5; SetCloseResolution switches it to 80.
        Assert.Equal(137.5f, led.GetFloat("Resolution"));
        panel.SetCloseResolution();
        Assert.Equal(80f, led.GetFloat("Resolution"));

        LedPanelGroup group = panel.GetComponentInParent<LedPanelGroup>();
        // Duplicate mode puts the "Duplicated" texture on both panels of the group; extend mode
        // gives panel 1 back its "Display0".
        group.SetToDupli();
        Assert.Equal("Duplicated", led.mainTexture.name);
        Assert.Equal("Duplicated", Led("LedPanelGroup0/LedPanel2").mainTexture.name);
        group.SetToExtend();
        Assert.Equal("Display0", led.mainTexture.name);

        Send("LedPanelImpact 0 -2,3,10");
        float seed = led.GetFloat("Seed");
        Run(15);
        // The seed changes while the glitch runs.
        Assert.NotEqual(seed, led.GetFloat("Seed"));
        // A second hit 15 frames into the first restarts the glitch: 30 frames from the start it
        // is still 1, where one hit alone has cleared by then, and it clears at 45.
        Send("LedPanelImpact 0 -2,3,10");
        Run(15);
        Assert.Equal(1f, led.GetFloat("Glitch"));
        Run(15);
        Assert.Equal(0f, led.GetFloat("Glitch"));
    }

    [Fact]
    public void LedScreenRainbowBallEndsOnTheLogoAndTwoWinnersShowAsATeam()
    {
        Open();
        LedScreenManager screen = LedScreenManager.Instance;
        Send("LedPanel_RainbowBall");
        Assert.False(screen.dralaLioLogo.activeSelf);
        // Unlike extra time, the rainbow ball ends on the logo with no countdown, and its random
        // rule coroutine field is null after 3.2 s.
        Run(160);
        Assert.False(screen.rulePresentation.gameObject.activeSelf);
        Assert.True(screen.dralaLioLogo.activeSelf);
        Assert.Null(screen.randomRuleCoroutine);

        // Two ids show the team icons, with the first listed on the left, and hide the solo icon.
        Send("DralaLioEvent_ShowWinnerScreen 1,0");
        Assert.Same(LevelManagerClient.Instance.Players[1].SetupData.Icon, screen.teamWinnerIconLeft.sprite);
        Assert.Same(LevelManagerClient.Instance.Players[0].SetupData.Icon, screen.teamWinnerIconRight.sprite);
        Assert.True(screen.teamWinnerIconRight.gameObject.activeSelf);
        Assert.False(screen.soloWinnerIcon.gameObject.activeSelf);
    }
}
