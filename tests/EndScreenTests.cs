/*
 * Tests the end of a match, driven through a Session. Scores and a mode vote lead the client into
 * the podium scene, where the figures, faces, crowns, confetti and the press-A prompt are checked.
 * Single-player runs check the medal string saved under "Duel" and its reveal, and the main-menu
 * postcards read that string back. Each test builds its own Session and steps it 0.02 s per frame,
 * so every wait is written as a frame count; a delay in seconds becomes frames by dividing by
 * 0.02.
 */
using System;
using System.IO;
using System.Linq;
using BrunoMikoski.AnimationSequencer;
using DralaLio.PlayerComponents;
using DralaLio.UI;
using Example;
using FMODUnity;
using Rewired;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using Xunit;

public class EndScreenTests : EngineTest
{
    /// <summary>
    /// The current session. Each test or StartOnPodium replaces it, and Run and the helpers always
    /// act on the latest one.
    /// </summary>
    private Session session;

    /// <summary>
    /// Fixed 0.02 s steps: 50 frames are one second of game time, so frame counts here convert
    /// directly to seconds.
    /// </summary>
    private void Run(int frames)
    {
        for (int i = 0; i < frames; i++)
        {
            session.Frame(0.02f);
        }
    }

    private string Scene => SceneManager.GetActiveScene().name;

    // The podium as the last level leaves it: three players in the given final order; with a bot level, a single
    // player match (player 1 the human, the others bots) with the medals saved before.
    private Podium StartOnPodium(BotLevel? level, string saved, params byte[] order)
    {
        // Three players, so the order passed in must have three entries, one per player index.
        session = new Session(TextWriter.Null, false, 3);
        // Written before the scene loads so the podium compares its result with this string; ""
        // means nothing was saved yet.
        PlayerPrefs.SetString("Duel", saved);
        if (level.HasValue)
        {
            GameType.Instance.singlePlayer = true;
            GameType.Instance.botLevel = level.Value;
            // Skip(1) leaves the first player human and marks every other player a bot.
            MatchInfoHolder.Instance.GetMatchInfo().PlayersInfos.Skip(1).ToList().ForEach(p => p.isBot = true);
        }
        // The order lists player indices from first place down: 1, 0, 2 puts player index 1 first
        // and the human, index 0, second.
        MatchInfoHolder.Instance.FinalOrder = order;
        SceneManager.LoadScene(Level.Podium);
        // Two frames let the scene finish loading and its components start before the podium is
        // looked up.
        Run(2);
        return UnityEngine.Object.FindObjectOfType<Podium>();
    }

    private static void PressA()
    {
        // Press and release are both set before the next frame, which then sees a single press.
        ReInput.players.GetPlayer(0).SetButton("JoinGame", true);
        ReInput.players.GetPlayer(0).SetButton("JoinGame", false);
    }

    private static GameObject Prompt(Podium podium) => End.Get<GameObject>(podium, "pressA");

    // The figure on a podium place: the player whose skin it wears, the mouth its face shows, its crown.
    private static (string player, Texture mouth, bool crown) Place(Podium podium, int place)
    {
        // The figure is matched by exact position equality with the place's transform; Single
        // throws if none or more than one stands there.
        PlayerPodium figure = UnityEngine.Object.FindObjectsOfType<PlayerPodium>().Single(f => f.transform.position == podium.positions[place].position);
        // The body texture identifies the player, because each setup data entry owns its own
        // texture.
        Texture skin = figure.GetComponent<PlayerSkinClient>().bodyRenderer.material.GetTexture("_MainTex");
        Face face = End.Get<Face>(figure, "face");
        return (GameType.Instance.gameGeneralData.playerSetupDatas.Single(s => s.texture == skin).name,
            face.faceRenderer.materials[0].GetTexture("_Mouth"),
            figure.GetComponentsInChildren<Transform>().Any(t => t.name == "crownPrefab(Clone)"));
    }

    [Fact]
    public void E1_PodiumPlacesThePlayersByTheFinalScoresWithConfettiAndAPressLoadsTheMainMenu()
    {
        session = new Session(TextWriter.Null, false, 3);
        Run(40);
        // Final scores 0:2, 1:5, 2:3 rank player index 1 first, 2 second and 0 third, which the
        // place checks below expect as Player2, Player3 and Player1.
        session.Run("server UpdateScore 0:2,1:5,2:3 EndRound");
        session.Run("server ShowVoteEvent 0,1,2");
        Run(5);
        session.Run("server UpdateVote 1:0|1|2");
        session.Run("server NextModeVote 1 Podium 0,1,2 1");
        // Bounded at 500 frames (10 s), so a podium that never loads fails the assertions instead
        // of hanging the run.
        for (int i = 0; i < 500 && Scene != Level.Podium; i++)
        {
            session.Frame(0.02f);
        }
        Run(2);

        Podium podium = UnityEngine.Object.FindObjectOfType<Podium>();
        Assert.Equal(3, UnityEngine.Object.FindObjectsOfType<PlayerPodium>().Length);
        // Mouths are fetched by name from one figure's face bank and compared by reference with
        // each place's mouth texture.
        FaceBank faces = End.Get<Face>(UnityEngine.Object.FindObjectOfType<PlayerPodium>(), "face").faceBank;
        Assert.Equal(("Player2", faces.GetMouth("Smiling_02"), true), Place(podium, 0));
        Assert.Equal(("Player3", faces.GetMouth("Smiling_01"), false), Place(podium, 1));
        Assert.Equal(("Player1", faces.GetMouth("Angry_01"), false), Place(podium, 2));
        Assert.Equal(5f, RuntimeManager.GlobalParameters["Game State"]);

        // Confetti in each placed player's colour, first place first, played in turn.
        Run(40);
        // Player indices by place, from the scores above: index 1 with 5 points, index 2 with 3,
        // index 0 with 2.
        int[] placed = { 1, 2, 0 };
        for (int i = 0; i < 3; i++)
        {
            // The i-th confetti system belongs to the i-th place, so its colour must be that
            // place's player's body colour.
            ParticleSystem confetti = podium.confettiManager.GetComponentsInChildren<ParticleSystem>()[i];
            Assert.Equal(GameType.Instance.gameGeneralData.playerSetupDatas[placed[i]].colorPalette.mainBodyColor, confetti.main.startColor.color);
            Assert.True(confetti.isPlaying);
        }

        // Before the prompt delay the prompt is hidden, and the press that follows is ignored: the
        // scene stays on the podium.
        Assert.False(Prompt(podium).activeSelf);
        PressA();
        Run(1);
        Assert.Equal(Level.Podium, Scene);
        // Converts the prompt delay from seconds to 0.02 s frames so the prompt has time to
        // appear.
        Run((int)(End.PromptDelay / 0.02f));
        Assert.True(Prompt(podium).activeSelf);
        PressA();
        Run(2);
        Assert.Equal(Level.MainMenu, Scene);
    }

    [Fact]
    public void SinglePlayerPodiumRevealsAndSavesItsMedalsOnEasyAndOnBozo()
    {
        // Easy, the human second: one silver medal, saved as the Easy digit ("3": no medal yet on the others).
        Podium podium = StartOnPodium(BotLevel.Easy, "", 1, 0, 2);
        // The medals are saved as the podium starts, before any reveal: an empty save becomes
        // "133".
        Assert.Equal("133", PlayerPrefs.GetString("Duel"));
        Assert.Equal(1, PlayerPrefs.GetInt("Achievements.GamesPlayed"));
        // After the prompt delay the first press starts the medal reveal, and 60 frames let it
        // finish.
        Run((int)(End.PromptDelay / 0.02f));
        PressA();
        Run(60);
        Assert.Empty(Engine.Exceptions);
        MedalHolder medals = podium.medalHolder;
        Assert.Equal("silver, -, -", End.Medals(medals.firstMedal, medals.secondMedal, medals.thirdMedal));
        // Once the reveal is done the prompt is hidden again, and a second delay-and-press cycle
        // is needed to reach the main menu.
        Assert.False(Prompt(podium).activeSelf);
        PressA();
        Run(1);
        Assert.Equal(Level.Podium, Scene);
        Run((int)(End.PromptDelay / 0.02f));
        Assert.True(Prompt(podium).activeSelf);
        PressA();
        Run(2);
        Assert.Equal(Level.MainMenu, Scene);

        // Bozo, the human first, over the Easy silver: gold on every level, a tournament won.
        podium = StartOnPodium(BotLevel.Bozo, "133", 0, 1, 2);
        // A win on Bozo writes gold on all three digits, replacing the earlier Easy silver.
        Assert.Equal("000", PlayerPrefs.GetString("Duel"));
        Assert.Equal(1, PlayerPrefs.GetInt("Achievements.TournamentsWon.Duel"));
        Run((int)(End.PromptDelay / 0.02f));
        PressA();
        Run(60);
        medals = podium.medalHolder;
        Assert.Equal("gold, gold, gold", End.Medals(medals.firstMedal, medals.secondMedal, medals.thirdMedal));
    }

    [Fact]
    public void E2_PostcardsShowTheSavedMedalsSaveTheSettingsTogglesAndTurn()
    {
        session = new Session(TextWriter.Null);
        GameType.Instance.singlePlayer = true;
        // Per the saves above, 0 is gold, 1 silver and 3 no medal; the card's three medal slots
        // show the digits in turn.
        PlayerPrefs.SetString("Duel", "013");
        SceneManager.LoadScene(Level.MainMenu);
        Run(30);

        PostCardManager manager = UnityEngine.Object.FindObjectOfType<PostCardManager>();
        ModePostcard[] cards = manager.GetComponentsInChildren<ModePostcard>();
        Assert.Equal(new[] { MultiplayerGameMode.Duel, MultiplayerGameMode.Sumo, MultiplayerGameMode.Goalie }, cards.Select(c => c.gameMode));
        Assert.Equal("gold, silver, empty", End.Medals(cards[0].bronzeMedal, cards[0].silverMedal, cards[0].goldMedal));
        Assert.Equal("empty, empty, empty", End.Medals(cards[1].bronzeMedal, cards[1].silverMedal, cards[1].goldMedal));
        Assert.All(cards, c => Assert.True(c.medalHolder.activeSelf));
        // A side card keeps unit scale, the same as the centre.
        Assert.Equal(Vector3.one, cards[1].transform.localScale);

        // The settings side: the tutorial toggle selected, the target indicator on by default; toggles saved and read back.
        ModePostcard centre = manager.GetCurrentPostCard();
        Assert.Same(centre.playTutorialToggle.gameObject, EventSystem.current.currentSelectedGameObject);
        Assert.True(centre.targetIndicator.isOn);
        session.Run("click playTutorialToggle");
        session.Run("click targetIndicator");
        // The prefs store 1 for on and 2 for off: turning the tutorial on gives 1, turning the
        // target indicator off gives 2.
        Assert.Equal(1, PlayerPrefs.GetInt("PlayTutorial"));
        Assert.Equal(2, PlayerPrefs.GetInt("TargetIndicator"));
        session.Run("click playTutorialToggle");
        Assert.Equal(2, PlayerPrefs.GetInt("PlayTutorial"));
        cards[0].playTutorialToggle.SetIsOnWithoutNotify(true);
        cards[0].targetIndicator.SetIsOnWithoutNotify(true);
        // SetModeSettings reads the stored prefs back. Both are now 2, so it turns off the toggles
        // that were set on without notifying.
        cards[0].SetModeSettings();
        Assert.False(cards[0].playTutorialToggle.isOn);
        Assert.False(cards[0].targetIndicator.isOn);

        // The stick turns the carousel: the left card slides to the centre.
        session.Run("1 move 1 0");
        Run(40);
        Assert.Same(cards[0], manager.GetCurrentPostCard());
        Assert.Equal(0f, cards[0].transform.localPosition.x, 3);
        // Once the carousel turns, the other two cards sit more than 1000 units out on either
        // side.
        Assert.True(cards[1].transform.localPosition.x > 1000f);
        Assert.True(cards[2].transform.localPosition.x < -1000f);
    }

    [Fact]
    public void GroundBurnSetsThePodiumFiguresAlightWithOneBurnLoop()
    {
        // With no bot level, a normal three-player podium.
        StartOnPodium(null, "", 0, 1, 2);
        PlayerPodium figure = UnityEngine.Object.FindObjectOfType<PlayerPodium>();
        // Counting from here leaves out the sounds played while the podium loaded.
        int before = RuntimeManager.Played.Count;
        DralaLioClientEvent.Trigger(DralaLioEventTypes.InitiateGroundBurn);
        // The burn is triggered twice: the three figures give six burn sounds but only three
        // burning loops, one per figure.
        DralaLioClientEvent.Trigger(DralaLioEventTypes.InitiateGroundBurn);
        Run(1);

        Assert.True(End.Get<ParticleSystem>(figure, "Flame").isPlaying);
        Assert.Equal(5f, End.Get<Animator>(figure, "Animator").GetFloat("Speed"));
        string[] played = RuntimeManager.Played.Skip(before).Select(p => p.ToString()).ToArray();
        Assert.Equal(6, played.Count(p => p.EndsWith("/burnSoundEvent")));
        Assert.Equal(3, played.Count(p => p.EndsWith("/burningBallSoundEvent")));
    }

    [Fact]
    public void ADuplicateLoadingPostcardDestroysItselfWithoutShowing()
    {
        session = new Session(TextWriter.Null);
        Run(2);
        PostCardLoadingScreen card = UnityEngine.Object.FindObjectOfType<PostCardLoadingScreen>();
        // A one-second step gives the sequencer something to play, so a copy that started showing
        // would report IsPlaying.
        card.showSequencer.animationSteps = new AnimationStepBase[] { new AnimationStepBase { Duration = 1f } };
        PostCardLoadingScreen copy = UnityEngine.Object.Instantiate(card.gameObject).GetComponent<PostCardLoadingScreen>();
        Assert.False(copy.showSequencer.IsPlaying);
        Run(1);
        // Unity's overloaded == reports a destroyed object as null, which Assert.Null would not
        // see; one frame runs the copy's destruction.
        Assert.True(copy == null);
        Assert.Same(card, PostCardLoadingScreen.Instance);
    }
}
