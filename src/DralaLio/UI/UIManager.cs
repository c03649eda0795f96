/*
 * Drives the client match HUD. It reacts to room state changes from the level manager and to
 * client events, and shows the mode description, the postcard loading screen, the intro and golden
 * goal canvases, respawn alerts, and per-player or per-team life panels. It also owns pausing:
 * Update polls each match player's Rewired Pause button once GameOn allows it. TogglePauseMenu
 * freezes time and raises the post-process weight, and UnpauseAfter runs the coroutine that
 * restores time, timers and the FMOD insideUI parameter. The unpausing flag, shared with the Steam
 * overlay handler, keeps a countdown from being cut short. The spawn alert prefab is loaded from
 * Addressables on enable and released on disable.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using FMODUnity;
using MoreMountains.Feedbacks;
using MoreMountains.Tools;
using Rewired;
using TMPro;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.Rendering.PostProcessing;
using UnityEngine.UI;

namespace DralaLio.UI
{
    /// <summary>
    /// Managing all the UI Panel in the scene
    /// </summary>
    public class UIManager : SingletonMB<UIManager>, MMEventListener<DralaLioClientEvent>
    {
        public GameObject winnerPanel;
        public Text winText;
        public Image winImage;
        public GameModeVoteManager gameModeVoteManager;

        // PauseMenu.
        public PauseManager pauseCanvas;
        public GameObject pauseButton;

        // Countdown before unpause
        [SerializeField]
        private float timeToUnpause = 3f;

        /// <summary>
        /// Length in real seconds of the post-process weight tween on opening and closing the menu.
        /// Every tween that uses it calls SetUpdate(true), so it still runs while timeScale is 0.
        /// </summary>
        [SerializeField]
        private float transitionTime = 0.3f;

        [SerializeField]
        private TextMeshProUGUI countdownText;

        // Canvas des intro 3,2,1 GO et 321 piou
        // Get the component when we use it
        public UIGameStart uIGameStart;

        // PanelPlayerLive
        public GameObject startGameCanvas;
        public GameObject GoldenGoalCanvas;
        public HotPotatoPanel hotPotato;
        public HorizontalLayoutGroup playerLivePanelHolder;


        public PlayerSpawnAlert spawnAlert;

        public TransparentBackground transparentBackground;
        public GameModeDescription gameControls;
        public GameObject pressA;
        public TextMeshProUGUI gameModeTitle;
        public TextMeshProUGUI gameModeDescriptionText;

        public float delayBetweenPoint;
        /// <summary>
        /// Once the Addressable load succeeds, OnAddressableLoaded overwrites spawnAlert with the
        /// loaded prefab's component. Until then, spawnAlert keeps whatever the Inspector assigned.
        /// </summary>
        [SerializeField] private AssetReferenceGameObject _spawnAlertAssetRef;
        /// <summary>
        /// Indexed directly by player or team position, so it needs an entry for every panel
        /// spawned. The team-lives layout uses slots 0 to 3.
        /// </summary>
        public List<Transform> playerPanelHolders;

        private MultiplayerModeData gameModeData;
        private GameGeneralData gameGeneralData;

        #region Wishlist

        [SerializeField] private GameObject wishlistReminder;
        [SerializeField] private Button wishlistMainButton;

        #endregion


        // post process volume
        [SerializeField]
        private PostProcessVolume postProcessVolume;

        // FMOD
        public EventReference timerUnPause;
        public EventReference uiPressed;

        // bool to handle if we can open PauseMenu.
        private bool canOpenPauseMenu;
        private bool pause;
        /// <summary>
        /// Set when a resume countdown starts and cleared at the end of UnpauseAfter. While it is
        /// set, TogglePauseMenu does nothing and PauseGame(false) leaves timeScale alone.
        /// </summary>
        private bool unpausing;

        /// <summary>
        /// Caches the mode and general data from GameType. Pausing stays blocked until the GameOn
        /// state arrives or UpdateCanOpenPause allows it.
        /// </summary>
        protected override void Initialize()
        {
            gameModeData = GameType.Instance.gameModeData;
            gameGeneralData = GameType.Instance.gameGeneralData;
            canOpenPauseMenu = false;
        }

        private void Start()
        {
            // With no level manager in the scene, no state-driven UI change ever happens.
            if (LevelManagerClient.Instance != null)
                LevelManagerClient.Instance.State.AddEventAndFire(OnRoomStateChanged, this);

            // The Steam overlay hook is only added on desktop players and editors. OnDisable uses
            // the same platform check to remove it.
            if (Application.platform == RuntimePlatform.OSXPlayer ||
                Application.platform == RuntimePlatform.OSXEditor ||
                Application.platform == RuntimePlatform.WindowsPlayer ||
                Application.platform == RuntimePlatform.WindowsEditor)
            {
                Steamworks.SteamFriends.OnGameOverlayActivated += PauseGame;
            }
        }

        /// <summary>
        /// Steam overlay callback. It freezes time while the overlay is open and restores it on
        /// close. It does nothing while the pause menu is active, so the menu keeps control of
        /// timeScale. It also does not resume time while a countdown is running.
        /// </summary>
        public void PauseGame(bool pause)
        {
            if (pauseCanvas.isActiveAndEnabled) return;

            if (pause)
                Time.timeScale = 0;
            else
            {
                if (unpausing) return;
                Time.timeScale = 1;
            }
        }

        private void OnRoomStateChanged(GameState state)
        {
            switch (state)
            {
                case GameState.MatchOver:
                    gameControls.gameObject.SetActive(false);
                    break;

                case GameState.GameDescription:
                    // The description state hides the background's PressA prompt and the loading
                    // screen, then shows and activates the mode controls panel.
                    transparentBackground.HidePressA();
                    FindObjectOfType<PostCardLoadingScreen>().Hide();
                    gameControls.gameObject.SetActive(true);
                    gameControls.Activate();
                    break;

                case GameState.PostCardIn:
                    transparentBackground.gameObject.SetActive(true);
                    FindObjectOfType<PostCardLoadingScreen>().Center();
                    break;

                case GameState.PostCardOut:
                    transparentBackground.HidePressA();
                    FindObjectOfType<PostCardLoadingScreen>().Flip();
                    break;

                // Both lobby and host-waiting states show the background PressA prompt, while
                // Controls moves the prompt onto the controls panel.
                case GameState.TeamSelectionLobby:
                case GameState.HostWaitingInput:
                    transparentBackground.ShowPressA();
                    break;

                case GameState.Controls:
                    gameControls.ShowPressA();
                    break;

                case GameState.GameStart:
                {
                    // GameStart hides the controls panel and the transparent background and plays
                    // the UI press sound.
                    gameControls.gameObject.SetActive(false);
                    PlayUiPressedSound();
                    transparentBackground.gameObject.SetActive(false);
                    break;
                }

                case GameState.IntroCinematic:
                    startGameCanvas.SetActive(true);
                    // The component is fetched again from the canvas on each intro, replacing any
                    // value assigned in the Inspector.
                    uIGameStart = startGameCanvas.GetComponent<UIGameStart>();
                    uIGameStart.StartReadyGoAnim();

                    break;

                case GameState.GameOn:
                    // Only GameOn enables pausing here; no other state in this switch turns it
                    // off, so only UpdateCanOpenPause can block it again.
                    canOpenPauseMenu = true;
                    break;

                default:
                    break;
            }
        }

        public bool ThirdOptionPressed()
        {
            // True as soon as any Rewired player counted by playerCount pressed 3rdOption this
            // frame. Unlike the Pause check, this polls players whether or not they are in the
            // match.
            for (int i = 0; i < ReInput.players.playerCount; i++)
            {
                bool thirdOptionButtonIsPressed = ReInput.players.GetPlayer(i).GetButtonDown("3rdOption");

                if (thirdOptionButtonIsPressed) return true;
            }

            return false;
        }

        public void Update()
        {
            // Pressing Pause while the menu is open does not close it at once; TogglePauseMenu
            // starts the resume countdown instead.
            if (ButtonPausePressed() && canOpenPauseMenu)
            {
                TogglePauseMenu();
                // Freeze game
            }
        }

        public void UpdateCanOpenPause(bool value)
        {
            canOpenPauseMenu = value;
        }


        public void OnMMEvent(DralaLioClientEvent dralaLioEvent)
        {
            switch (dralaLioEvent.EventType)
            {
                case DralaLioEventTypes.SpawnAlertPlayerEffect:
                    // Expects Objects to hold a boxed byte player index, a world position, a z
                    // rotation in degrees and an override flag, in that order. Any other layout
                    // makes these unboxing casts throw.
                    byte playerIndex = (byte) dralaLioEvent.Objects[0];
                    Vector3 point = (Vector3) dralaLioEvent.Objects[1];
                    float rot = (float) dralaLioEvent.Objects[2];
                    bool overrideRot = (bool) dralaLioEvent.Objects[3];

                    // The world position is converted to screen pixels before the alert is spawned
                    // at it.
                    point = Camera.main.WorldToScreenPoint(point);
                    // Alerts for an index with no registered player are dropped without any
                    // message.
                    if (LevelManagerClient.Instance.Players.TryGetValue(playerIndex, out var player))
                    {
                        SpawnPlayerAlert(player.SetupData.Icon, point, rot,
                            player.SetupData.colorPalette.respawnIndicatorColor, overrideRot);
                    }

                    break;

                case DralaLioEventTypes.SpawnAlertPreEffect:
                    Vector3 pos = (Vector3) dralaLioEvent.Objects[0];
                    float rotation = (float) dralaLioEvent.Objects[1];
                    bool isOverride = (bool) dralaLioEvent.Objects[2];

                    pos = Camera.main.WorldToScreenPoint(pos);
                    // This alert type is shown only in the two soccer modes. The flag picks a foot
                    // (true) or head (false) icon.
                    if (GameType.Instance.gameModeData.multiplayerGameMode == MultiplayerGameMode.GoalFootSoccer)
                    {
                        SpawnPlayerAlert(true, pos, rotation, isOverride);
                    }
                    else if (GameType.Instance.gameModeData.multiplayerGameMode == MultiplayerGameMode.GoalHeadSoccer)
                    {
                        SpawnPlayerAlert(false, pos, rotation, isOverride);
                    }

                    break;

                case DralaLioEventTypes.AttackGoldenGoal:
                    // The golden goal canvas is only switched on here and is never hidden in this
                    // class.
                    GoldenGoalCanvas.SetActive(true);
                    break;
            }
        }

        /// <summary>
        /// Activate all the panels
        /// </summary>
        public void InitializeUI()
        {
            // When the mode disables panels, nothing is spawned. Team modes go through the team
            // layout; all others get one panel per player.
            if (!gameModeData.doNotDisplayPanels)
            {
                if (gameModeData.CompareMultiplayerType(MultiplayerType.Team))
                {
                    SpawnTeamLivePanel();
                }
                else
                {
                    SpawnPlayerLivePanel();
                }
            }
        }

        /// <summary>
        /// Spawn an alert when a player is respawning
        /// </summary>
        /// <param name="icon">player icon</param>
        /// <param name="pos">position to respawn</param>
        /// <param name="rot">rotation to display</param>
        /// <param name="blinkColor">the color of the alert</param>
        /// <param name="overrideRot"> for soccer</param>
        public void SpawnPlayerAlert(Sprite icon, Vector3 pos, float rot, Color blinkColor, bool overrideRot)
        {
            // The alert is parented to the first Canvas found under this object. Moving it to
            // first sibling makes it draw behind that canvas's other children.
            PlayerSpawnAlert spawn = Instantiate(spawnAlert, pos, Quaternion.Euler(0, 0, rot),
                GetComponentInChildren<Canvas>().transform);

            spawn.transform.SetAsFirstSibling();
            // Screen.width / 2 is integer division, so a 1919 px width gives 959. The direction
            // points from the alert to the screen centre: an alert at (100, 540) on a 1920x1080
            // screen gives (860, 0, 0).
            Vector3 screenCenter = new Vector3(Screen.width / 2, Screen.height / 2, 0);
            Vector3 direction = screenCenter - pos;

            spawn.Initialize(icon, direction, pos, blinkColor);
            // Initialize may set the rotation, so the z rotation is applied again after it. The
            // icon is then counter-rotated by the same angle, which keeps it upright while the
            // alert body points along rot.
            if (overrideRot)
            {
                spawn.transform.rotation = Quaternion.Euler(0, 0, rot);
                spawn.playerIcon.transform.localRotation = Quaternion.Euler(0, 0, -rot);
            }
        }


        /// <summary>
        /// Same placement and rotation steps as the icon overload. Soccer alerts pass the foot or
        /// head choice here instead of a player icon and colour.
        /// </summary>
        public void SpawnPlayerAlert(bool foot, Vector3 pos, float rot, bool overrideRot)
        {
            PlayerSpawnAlert spawn = Instantiate(spawnAlert, pos, Quaternion.Euler(0, 0, rot),
                GetComponentInChildren<Canvas>().transform);

            spawn.transform.SetAsFirstSibling();
            Vector3 screenCenter = new Vector3(Screen.width / 2, Screen.height / 2, 0);
            Vector3 direction = screenCenter - pos;

            spawn.Initialize(foot, direction, pos);
            if (overrideRot)
            {
                spawn.transform.rotation = Quaternion.Euler(0, 0, rot);
                spawn.playerIcon.transform.localRotation = Quaternion.Euler(0, 0, -rot);
            }
        }

        /// <summary>
        /// Activate player panel when match starts
        /// </summary>
        private void SpawnPlayerLivePanel()
        {
            List<PlayerClient> allPlayers;

            // filter Tiebreak last life so we don't display players who do not partipate in game
            if (LevelManagerClient.Instance.isTieBreaker)
                allPlayers = LevelManagerClient.Instance.FilteredPlayerForTieBreak();
            else
                allPlayers = LevelManagerClient.Instance.PlayersMatch;

            // Player i goes into holder i. Odd indices pass true as the third argument, so players
            // 1 and 3 are flagged differently from players 0 and 2.
            PlayerLivePanel prefab = gameGeneralData.playerLivePanelPrefab.GetComponent<PlayerLivePanel>();
            for (int i = 0; i < allPlayers.Count; i++)
            {
                PlayerLivePanel child;
                // Lives modes pass playerMaxLives. Multi-round modes pass it too, plus an explicit
                // false and roundMaxScore. Every other mode passes 0.
                if (gameModeData.playerHasLives)
                {
                    child = Instantiate(prefab, playerPanelHolders[i]);
                    child.Initialization(allPlayers[i], gameModeData.playerMaxLives, i % 2 == 1);
                }
                else if (gameModeData.hasMultipleRounds)
                {
                    child = Instantiate(prefab, playerPanelHolders[i]);
                    child.Initialization(allPlayers[i], gameModeData.playerMaxLives, i % 2 == 1, false,
                        gameModeData.roundMaxScore);
                }
                else
                {
                    child = Instantiate(prefab, playerPanelHolders[i]);
                    child.Initialization(allPlayers[i], 0, i % 2 == 1);
                }
            }
        }

        /// <summary>
        /// Activate Panel when match starts (team)
        /// </summary>
        private void SpawnTeamLivePanel()
        {
            // Groups the match players by their team setup. Teams are later sorted by teamId,
            // because Dictionary key order is not a reliable ordering.
            var allPlayers = LevelManagerClient.Instance.PlayersMatch;
            Dictionary<TeamSetupData, List<IPlayerMatch>> playersByTeam = new Dictionary<TeamSetupData, List<IPlayerMatch>>();
            foreach (var item in allPlayers)
            {
                if (playersByTeam.ContainsKey(item.SetupData.teamSetupData))
                    playersByTeam[item.SetupData.teamSetupData].Add(item);
                else
                    playersByTeam.Add(item.SetupData.teamSetupData, new List<IPlayerMatch>() {item});
            }

            PlayerLivePanel prefab = gameGeneralData.playerLivePanelPrefab.GetComponent<PlayerLivePanel>();
            if (gameModeData.playerHasLives)
            {
                // Four slots interleave the teams: a team at sort position t puts its member i in
                // slot t + 2*i. For example, the lowest-id team fills slots 0 and 2 and the next
                // fills 1 and 3. This layout therefore fits at most two teams of two. Members come
                // from GetPlayersFromTeam, not from the grouping above.
                PlayerItemClient[] slotPlayers = new PlayerItemClient[4];
                int teamOrder = 0;
                List<TeamSetupData> keys = new List<TeamSetupData>(playersByTeam.Keys);
                keys.Sort((x, y) => x.teamId.CompareTo(y.teamId));
                foreach (var key in keys)
                {
                    var players = LevelManagerClient.Instance.GetPlayersFromTeam(key);
                    for (int i = 0; i < players.Count; i++)
                    {
                        slotPlayers[teamOrder + i * 2] = players[i];
                    }

                    teamOrder++;
                }

                // Slots are instantiated from the last to the first, and empty slots are skipped.
                // Odd slots get true for the same alternating argument as the per-player panels.
                for (int i = slotPlayers.Length - 1; i >= 0; i--)
                {
                    if (slotPlayers[i] == null) continue;
                    var panel = Instantiate(prefab, playerPanelHolders[i]);
                    panel.Initialization(slotPlayers[i].Player, gameModeData.playerMaxLives, i % 2 == 1, true);
                }

                return;
            } // TEAM HAVE SCORE

            // Score mode: one panel per team, in teamId order, in slots 0, 1, 2 and so on. Each
            // panel gets the team's whole member list and its team data.
            int slotIndex = 0;
            List<TeamSetupData> sortedTeams = new List<TeamSetupData>(playersByTeam.Keys);
            sortedTeams.Sort((x, y) => x.teamId.CompareTo(y.teamId));
            foreach (TeamSetupData key in sortedTeams)
            {
                var panel = Instantiate(prefab, playerPanelHolders[slotIndex]);
                panel.Initialization(playersByTeam[key], key, slotIndex % 2 == 1);
                slotIndex++;
            }
        }

        /// <summary>
        /// Return true if a player pressed the Pause button.
        /// </summary>
        public bool ButtonPausePressed()
        {
            if(LevelManagerClient.Instance == null)
                return false;
            // Only match players are polled, and the first press found returns true.
            foreach (PlayerClient player in LevelManagerClient.Instance.PlayersMatch)
            {
                if (player.PlayerInput.GetId() == -1) continue; //Id -1 is used for debug, skip it
                Player rewiredPlayer = ReInput.players.GetPlayer(player.PlayerInput.GetId());
                if (rewiredPlayer.GetButtonDown("Pause"))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Turn the Pause menu On/Off
        /// </summary>
        public void TogglePauseMenu()
        {
            // Closing goes through the countdown coroutine, while opening takes effect at once.
            // Both branches are ignored while a countdown is running.
            if (pauseCanvas.gameObject.activeSelf)
            {
                if (unpausing) return;
                unpausing = true;
                
                StartCoroutine(UnpauseAfter(timeToUnpause));
            }
            else
            {
                if (unpausing) return;
                // The weight tween runs on unscaled time, because timeScale is set to 0 a few
                // lines below.
                DOTween.To(() => postProcessVolume.weight, x => postProcessVolume.weight = x, 1f, transitionTime)
                    .SetUpdate(true);
                // OnEnable is called by hand before SetActive. If the canvas was inactive, Unity
                // calls it again on activation.
                pauseCanvas.OnEnable();
                pauseCanvas.gameObject.SetActive(true);
                pauseCanvas.ActivateButtons();
                Time.timeScale = 0;

                // Navigate UI menu
                UnityEngine.EventSystems.EventSystem.current.sendNavigationEvents = true;
                UnityEngine.EventSystems.EventSystem.current.SetSelectedGameObject(pauseButton);

                // FMOD
                RuntimeManager.StudioSystem.setParameterByName("insideUI", 1);

                // The sound timer is only paused when a UICountDown exists, and the Fx timer only
                // when its manager exists. UnpauseAfter repeats both checks when it resumes them.
                if (UICountDown.Instance != null)
                {
                    LevelManagerClient.Instance.GetComponent<SoundPlayer>().PauseTimer(true);
                }

                if (FxManagerClient.Instance != null)
                {
                    FxManagerClient.Instance.PauseTimer(true);
                }
            }
        }

        public void ResetIsInsideUI()
        {
            RuntimeManager.StudioSystem.setParameterByName("insideUI", 0);
        }

        /// <summary>
        /// Set timeScale back to normal after a given duration.
        /// </summary>
        /// <param name="time">seconds before game is unpaused.</param>
        public IEnumerator UnpauseAfter(float time)
        {
            // In GameOn, resuming shows the three-step countdown. In any other state, the menu
            // closes after a short half-speed step instead.
            if (LevelManagerClient.Instance.State.Value == GameState.GameOn)
            {
                float timeSinceCalled = 0f;

                countdownText.gameObject.SetActive(true);

                countdownText.DOFade(1, 0.2f).SetUpdate(true);
                countdownText.rectTransform.DOPunchScale(Vector3.one * 0.3f, 0.2f, 2, 0.3f).SetUpdate(true)
                    .OnStart(() => PlayTimerSound());

                countdownText.text = "3";
                pauseCanvas.gameObject.SetActive(false);

                // start with a countdown of 3
                float ratio = timeSinceCalled / time;
                int shownStep = 0;
                while (timeSinceCalled < time)
                {
                    yield return null;
                    // Unscaled time is used because timeScale is still 0 for the whole countdown.
                    timeSinceCalled += Time.unscaledDeltaTime;
                    ratio = timeSinceCalled / time;
                    // With time 3: at 1.0 s the step is floor(3 × 1/3) = 1 and "2" shows, and at
                    // 2.0 s "1" shows. On the frame elapsed time reaches 3, the step becomes 3,
                    // "0" shows and the loop ends. A long frame can skip a number.
                    int currentStep = Mathf.FloorToInt(3 * ratio);

                    if (currentStep != shownStep)
                    {
                        countdownText.text = (3 - currentStep).ToString();

                        // Only step 3, the final "0", also fades the text out.
                        if (currentStep != 3)
                        {
                            countdownText.rectTransform.DOPunchScale(Vector3.one * 0.3f, 0.2f, 2, 0.3f).SetUpdate(true)
                                .OnStart(() => PlayTimerSound());
                        }
                        else
                        {
                            countdownText.rectTransform.DOPunchScale(Vector3.one * 0.3f, 0.2f, 2, 0.3f).SetUpdate(true)
                                .OnStart(() => PlayTimerSound());
                            countdownText.DOFade(0, 0.2f).SetUpdate(true);
                        }


                        shownStep = currentStep;
                    }
                }

                DOTween.To(() => postProcessVolume.weight, x => postProcessVolume.weight = x, 0f, transitionTime)
                    .SetUpdate(true);
            }
            else
            {
                pauseCanvas.gameObject.SetActive(false);
                DOTween.To(() => postProcessVolume.weight, x => postProcessVolume.weight = x, 0f, transitionTime)
                    .SetUpdate(true);
                // Outside GameOn, time runs at half speed for 0.1 scaled seconds (about 0.2 real
                // seconds) before full speed is restored below.
                Time.timeScale = 0.5f;
                yield return new WaitForSeconds(0.1f);
            }

            // The timers paused on opening resume whichever way the menu closes.
            if (UICountDown.Instance != null)
            {
                LevelManagerClient.Instance.GetComponent<SoundPlayer>().PauseTimer(false);
            }

            if (FxManagerClient.Instance != null)
            {
                FxManagerClient.Instance.PauseTimer(false);
            }

            // Clearing the flag lets the menu and the Steam overlay handler act again. This
            // happens in the same frame that timeScale goes back to 1.
            unpausing = false;
            Time.timeScale = 1;

            // FMOD
            RuntimeManager.StudioSystem.setParameterByName("insideUI", 0);
        }

        protected virtual void OnEnable()
        {
            // The alert asset is requested on every enable and released on every disable, so each
            // load is matched by one release.
            LoadAssets();
            this.MMEventStartListening<DralaLioClientEvent>();
        }

        protected virtual void OnDisable()
        {
            // The alert asset loaded in OnEnable is released here.
            _spawnAlertAssetRef.ReleaseAsset();
            this.MMEventStopListening<DralaLioClientEvent>();
            if (Application.platform == RuntimePlatform.OSXPlayer ||
                Application.platform == RuntimePlatform.OSXEditor ||
                Application.platform == RuntimePlatform.WindowsPlayer ||
                Application.platform == RuntimePlatform.WindowsEditor)
            {
                Steamworks.SteamFriends.OnGameOverlayActivated -= PauseGame;
            }
        }

        public void LoadAssets()
        {
            // The load completes asynchronously. Alerts spawned before it finishes use the
            // spawnAlert assigned in the Inspector.
            _spawnAlertAssetRef.LoadAssetAsync<GameObject>().Completed += OnAddressableLoaded;
        }

        public void OnAddressableLoaded(UnityEngine.ResourceManagement.AsyncOperations.AsyncOperationHandle<GameObject> handle)
        {
            // If the load fails, spawnAlert is left as it was.
            if (handle.Status == UnityEngine.ResourceManagement.AsyncOperations.AsyncOperationStatus.Succeeded)
            {
                spawnAlert = handle.Result.GetComponent<PlayerSpawnAlert>();
            }
        }

        protected override void Shutdown()
        {
        }

        public void PlayTimerSound()
        {
            // Plays the FMOD event by its GUID through the shared sound player. Each countdown
            // punch tween calls this from its OnStart.
            SoundManagerDralaLio.Instance.soundPlayer.PlaySound(timerUnPause.Guid, false);
        }

        public void PlayUiPressedSound()
        {
            SoundManagerDralaLio.Instance.soundPlayer.PlaySound(uiPressed.Guid, false);
        }
    }
}
