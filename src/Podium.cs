/*
 * Runs the results podium. Initialize orders players by MatchInfoHolder.FinalOrder, spawns them on
 * the podium positions and colours the confetti. In single player it also computes a medal string
 * from per-mode digits stored in PlayerPrefs. Update then gates input with timers. After
 * timeBeforeSkippable it shows either the prompt or the wishlist reminder. In single player, A
 * reveals the medal, and after a second timer A loads the main menu. When the wishlist reminder is
 * shown, A does not leave and only LoadMainMenu does.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using FMODUnity;
using Rewired;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class Podium : SingletonMB<Podium>
{
    public List<Transform> positions;
    public GameObject playerPref;
    public Transform cameraHolder;
    public PodiumConfettiManager confettiManager;
    
    public List<ParticleSystem> bigFireworkSystem;
    public List<ParticleSystem> smallFireworkSystem;
    public float timeBetweenBigFireworks;
    public float timeBetweenSmallFireworks;
    
    public float timeBetweenFireworks;
    
    public Transform burningMaxPos;
    public Transform burningMinPos;
    
    public float timeBeforeSkippable;
    private float skippableTimer;
    private bool readyToSkip;
    
    public float timeBeforeSkippableMedal;
    private float skippableTimerMedal;
    private bool readyToSkipMedal;

    [SerializeField] private CrowdManager crowdManager;

    private bool continueToMedal;
    [SerializeField] private GameObject pressA;

    public bool test;
    public List<PlayerSetupData> testPlayers;

    public string replayScene;
    
    public bool showWishlistReminder = false;
    public GameObject wishlistReminder;
    public Button wishlistButton;

    [SerializeField] private EventSystem rewired;

    public EventReference pressUI;
    
    protected override void Initialize()
    {
        
        RuntimeManager.StudioSystem.setParameterByName("Game State", 5);
        // Any EventSystem in the scene replaces the serialized reference.
        rewired = FindObjectOfType<EventSystem>();
        
        // Instantiate the podium
        if (test)
        {
            PlacePlayers(testPlayers);
        }
        else
        {
            List<PlayerMatchInfo> players = SingletonMB<MatchInfoHolder>.Instance.GetMatchInfo().PlayersInfos;
            byte[] finalOrder = SingletonMB<MatchInfoHolder>.Instance.FinalOrder;
            List<PlayerSetupData> orderedPlayers = new List<PlayerSetupData>();

            // When an Id in FinalOrder matches no player, the last matched entry is reused, or
            // players[0] if none has matched yet.
            PlayerMatchInfo playerMatchInfo = players[0];
            foreach (byte Id in finalOrder)
            {
                for (var j = 0; j < players.Count; j++)
                {
                    if (players[j].PlayerId == Id)
                    {
                        playerMatchInfo = players[j];
                        break;
                    }
                }

                byte playerId = playerMatchInfo.PlayerId;
                // playerSetupDatas is indexed by PlayerId, so it needs an entry for every Id that
                // appears.
                PlayerSetupData playerSetupData =
                    SingletonMB<GameType>.Instance.gameGeneralData.playerSetupDatas[
                        playerId];
                
                orderedPlayers.Add(playerSetupData);
            }
            
            PlacePlayers(orderedPlayers);

            // Confetti colours follow podium order, with the first-place player's idolFill colour
            // first.
            var colors = new Color[orderedPlayers.Count];
            for (int i = 0; i < colors.Length; i++)
            {
                colors[i] = orderedPlayers[i].colorPalette.idolFill;
            }
            confettiManager.SetConfettiColors(colors);
            confettiManager.playConfettiSequence(colors.Length);
        }
        
        if (SingletonMB<GameType>.Instance.singlePlayer)
        {
            // This also runs in test mode, and it still reads MatchInfoHolder.
            medalHolder.result = GiveReward();
        }
    }

    public MedalHolder medalHolder;
    public string GiveReward()
    {
        List<PlayerMatchInfo> players = SingletonMB<MatchInfoHolder>.Instance.GetMatchInfo().PlayersInfos;
        byte[] finalOrder = SingletonMB<MatchInfoHolder>.Instance.FinalOrder;
        int playerRank = 0;

        // The rank is the position in FinalOrder of the first entry that is neither a bot nor a
        // replacement bot. For example, FinalOrder {2,0,1} with the human at Id 0 gives rank 1.
        // With no human, the rank equals the length of FinalOrder. players is indexed by Id
        // directly here, whereas Initialize searches by PlayerId.
        foreach (byte Id in finalOrder)
        {
          if(!players[Id].isBot && !players[Id].isReplacementBot)
          {
              break;
          }

          playerRank++;
        }
        
        string reward = GenerateReward(playerRank);
        
        // GenerateReward reads the digits under gameModeData's mode, but they are saved under
        // originalGameModeData's mode. When isRandom is set, both become Random.
        MultiplayerGameMode gameMode = SingletonMB<GameType>.Instance.originalGameModeData.multiplayerGameMode;

        if (SingletonMB<GameType>.Instance.isRandom)
        {
            gameMode = MultiplayerGameMode.Random;
        }
        
        SaveMedal(gameMode, reward);

        BotLevel difficulty = SingletonMB<GameType>.Instance.botLevel;

        string rank = playerRank.ToString() ?? "";

        // The returned string repeats the rank once per difficulty step. Rank 1 gives "1" on Easy,
        // "11" on Medium and "111" on Bozo.
        if (difficulty == BotLevel.Medium)
        {
            rank += playerRank;
        }else if (difficulty == BotLevel.Bozo)
        {
            rank = rank + playerRank + playerRank;
        }

        return rank;
    }

    /// <summary>
    /// Builds a three-character string with one digit each for Easy, Medium and Bozo. Lower digits
    /// are better, since a new rank replaces the saved digit only when it is smaller. The level
    /// being played takes min(rank, saved), and the other levels keep their saved digits. A Medium
    /// or Bozo result also caps the digits for the easier levels.
    /// </summary>
    public string GenerateReward(int rank)
    {
        MultiplayerGameMode gameMode = SingletonMB<GameType>.Instance.gameModeData.multiplayerGameMode;

        if (SingletonMB<GameType>.Instance.isRandom)
        {
            gameMode = MultiplayerGameMode.Random;
        }
        
        BotLevel difficulty = SingletonMB<GameType>.Instance.botLevel;

        string score = "";

        int medalValue = 0;
        
        if(difficulty == BotLevel.Easy)
        {
            medalValue = GetMedalFor(BotLevel.Easy, gameMode);
            
            if(rank < medalValue)
            {
                score += rank.ToString();
            }else
            {
                score += medalValue.ToString();
            }
        }else
        {
            score += GetMedalFor(BotLevel.Easy, gameMode).ToString();
        }

        if (difficulty == BotLevel.Medium)
        {
            medalValue = GetMedalFor(BotLevel.Medium, gameMode);
            
            if(rank < medalValue)
            {
                // A Medium rank overwrites the Easy digit when the Easy digit is worse. For
                // example, saved "333" with Medium rank 1 gives "11", and the Bozo step then
                // appends its saved 3, giving "113".
                if(rank == 0)
                {
                    score = "00";
                }else
                {
                    if(rank == 1 && (score == "2" || score == "3"))
                    {
                        score = "11";
                    }else if(rank == 2 && score == "3")
                    {
                        score = "22";
                    }else
                    {
                        score += rank.ToString();
                    }
                }
            }else
            {
                score += medalValue.ToString();
            }
        }else
        {
            score += GetMedalFor(BotLevel.Medium, gameMode).ToString();
        }
        
        if (difficulty == BotLevel.Bozo)
        {
            medalValue = GetMedalFor(BotLevel.Bozo, gameMode);
            
            if(rank < medalValue)
            {
                medalValue = rank;
            }
            
            int easy = 3;
            int medium = 3;
            
            // The Easy and Medium digits are capped at the Bozo result. For example, saved "213"
            // with Bozo rank 0 gives "000". The else branch runs only when the first character is
            // not a digit.
            if(int.TryParse(score.Substring(0, 1), out easy))
            {
                if(int.TryParse(score.Substring(1, 1), out medium))
                {
                    if(easy > medalValue)
                    {
                        easy = medalValue;
                    }
                    
                    if(medium > medalValue)
                    {
                        medium = medalValue;
                    }
                    
                    score = easy + medium.ToString() + medalValue;
                }
            }else
            {
                score += medalValue.ToString();
            }
        }else
        {
            score += GetMedalFor(BotLevel.Bozo, gameMode).ToString();
        }

        return score;
    }

    public int GetMedalFor(BotLevel difficulty, MultiplayerGameMode mode)
    {
        // An empty saved string means no medal has been saved, and every level defaults to 3.
        string savedMedals = PlayerPrefs.GetString(mode.ToString());

        if (savedMedals == "")
        {
            savedMedals = "333";
        }

        int medal = 3;
        
        // The digit position is the numeric value of difficulty, so the enum values must match
        // positions in the string. A non-digit character yields 0, because TryParse sets its out
        // value to 0 on failure, which replaces the 3.
        int.TryParse(savedMedals.Substring((int)difficulty,1), out medal);

        return medal;
    }

    public void SaveMedal(MultiplayerGameMode mode, string score)
    {
        // "000" is the best possible result on every level. The tournament counter increments each
        // time it is saved, including repeats.
        if (score == "000")
        {
            SingletonMB<AchivementsManager>.Instance.IncrementTournamentWon(mode);
        }

        PlayerPrefs.SetString(mode.ToString(), score);
    }

    public void Start()
    {
        var achivementsManager = SingletonMB<AchivementsManager>.Instance;
        if (achivementsManager != null)
        {
            achivementsManager.IncrementGamePlayed();
        }

        if (crowdManager != null)
            crowdManager.LoadAssetsAndSpawnCrowd(true);
    }

    private void Update()
    {
        // Until the first timer expires, no input is read.
        if (!readyToSkip)
        {
            skippableTimer += Time.deltaTime;

            if (skippableTimer >= timeBeforeSkippable)
            {
                readyToSkip = true;
                if (!showWishlistReminder)
                {
                    pressA.SetActive(true);
                }
                else
                {
                    wishlistReminder.SetActive(true);
                    var es = EventSystem.current;
                    es.SetSelectedGameObject(null);
                    es.SetSelectedGameObject(wishlistButton.gameObject);
                    wishlistButton.Select();
                    if (rewired != null)
                    {
                        rewired.firstSelectedGameObject = wishlistButton.gameObject;
                        rewired.SetSelectedGameObject(wishlistButton.gameObject);
                        rewired.sendNavigationEvents = true;
                    }
                }
            }
        }
        else
        {
            // In single player nothing else runs until A is pressed, so the medal timer only
            // starts after the medal is revealed.
            if (readyToSkip && !continueToMedal && SingletonMB<GameType>.Instance.singlePlayer)
            {
                if (ButtonAPressed())
                {
                    continueToMedal = true;
                    pressA.SetActive(false);
                    medalHolder.Reveal();
                }
                else
                {
                    return;
                }
            }

            // In multiplayer this branch is skipped, and the else branch lets A leave straight
            // away.
            if (!readyToSkipMedal && SingletonMB<GameType>.Instance.singlePlayer)
            {
                skippableTimerMedal += Time.deltaTime;

                if (skippableTimerMedal >= timeBeforeSkippableMedal)
                {
                    readyToSkipMedal = true;
                    pressA.SetActive(true);
                }
            }
            else
            {
                if (!showWishlistReminder)
                {
                    // GetButton is true while the button is held, so a held button leaves as soon
                    // as this check is reached.
                    if (ButtonAPressed())
                    {
                        rewired.sendNavigationEvents = true;
                        SingletonMB<AddressableSceneManager>.Instance.LoadMainMenu();
                    }
                }
            }
        }
    }

    public void LoadMainMenu()
    {
        // The EventSystem is looked up again, so a stale reference is not used.
        rewired = FindObjectOfType<EventSystem>();
        rewired.sendNavigationEvents = true;
        SingletonMB<AddressableSceneManager>.Instance.LoadMainMenu();
    }

    private bool ButtonAPressed()
    {
        // The JoinGame or Player Roll action from any Rewired player counts.
        for (int i = 0; i < ReInput.players.playerCount; i++)
        {
            if (ReInput.players.GetPlayer(i).GetButton("JoinGame") ||
                ReInput.players.GetPlayer(i).GetButton("Player Roll")) return true;
        }

        return false;
    }

    private void PlacePlayers(List<PlayerSetupData> playersInOrder)
    {
        // positions needs at least as many entries as there are players. Index i is also passed to
        // Init as the player's place.
        for (byte i = 0; i < playersInOrder.Count; i++)
        {
            PlayerPodium player = Instantiate(playerPref, positions[i].position, Quaternion.identity)
                .GetComponent<PlayerPodium>();
            player.Init(i, playersInOrder[i]);
        }
    }

    IEnumerator Fireworks()
    {
        // bigFireworks is never changed, so only the big systems play.
        bool bigFireworks = true;
        while (true)
        {
            List<ParticleSystem> system = new List<ParticleSystem>();
            float timeBetween;
            if (bigFireworks)
            {
                system.AddRange(bigFireworkSystem);
                timeBetween = timeBetweenBigFireworks;
            }
            else
            {
                system.AddRange(smallFireworkSystem);
                timeBetween = timeBetweenSmallFireworks;
            }

            // Each round plays every system once in random order, waiting timeBetween after each
            // one, then pauses for timeBetweenFireworks. With an empty list only that pause
            // happens. The loop runs until the coroutine is stopped.
            while (system.Count > 0)
            {
                int index = Random.Range(0, system.Count);
                system[index].Play();
                system.RemoveAt(index);

                yield return new WaitForSeconds(timeBetween);
            }

            yield return new WaitForSeconds(timeBetweenFireworks);
        }
    }
}
