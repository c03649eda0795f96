// The start (the engine's part): the lobby's holders, the level and podium scenes and the prefabs, built as the loaded scenes and assets would hold them (blank art).
using System;
using System.Collections.Generic;
using DralaLio.BallComponent;
using DralaLio.Modifiers;
using DralaLio.PlayerComponents;
using DralaLio.SpecialRules;
using DralaLio.UI;
using GameServer;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace Example
{
    /// <summary>
    /// Builds the game's world for a run. Lobby resets the engine, registers a builder under each
    /// scene name, makes the prefabs and adds the lobby object's components. Loading Arena then
    /// runs BuildArena. The Podium and MainMenu builders run when their scenes are loaded.
    /// </summary>
    public static class Level
    {
        /// <summary>
        /// These names serve both to register builders and to load scenes, so the two uses must
        /// match.
        /// </summary>
        public const string Arena = "Arena";
        public const string Podium = "Podium";
        public const string MainMenu = "MainMenu";

        /// <summary>
        /// There are six colours. Player i gets Colors[i], and the first two are also the two
        /// teams' colours. The array's length sets how many player setups exist.
        /// </summary>
        private static readonly Color[] Colors = { new Color(0.9f, 0.2f, 0.2f), new Color(0.2f, 0.4f, 0.9f), new Color(0.2f, 0.8f, 0.3f), new Color(0.95f, 0.8f, 0.1f), new Color(0.7f, 0.3f, 0.9f), new Color(1f, 0.5f, 0.1f) };

        // Each build starts from a fresh engine (Engine.Reset).
        // Offline: two local players (input ids 0 and 1) and the in-process server, the level loaded; the level sends
        // PlayerJoined itself.
        public static OfflineServer BuildOffline(int players = 2)
        {
            // Offline passes the server as the level manager and no client connection. Online does
            // the reverse.
            OfflineServer server = new OfflineServer();
            Lobby(players, server, null);
            // Lobby must run first: BuildArena reads GameType and MatchInfoHolder, which Lobby
            // adds.
            SceneManager.LoadScene(Arena);
            return server;
        }

        // Online: player 1 is this machine's (peer 0), the others are remote; the level sends PlayerJoined itself.
        public static OnlineServer BuildOnline(int players = 2)
        {
            OnlineServer connection = new OnlineServer(0);
            Lobby(players, null, connection);
            SceneManager.LoadScene(Arena);
            return connection;
        }

        // What the menus leave behind (kept across scene loads), the scenes the code may load, and the assets.
        private static void Lobby(int playerCount, ILevelManager server, IClientGS clientGS)
        {
            Engine.Reset();
            Engine.RegisterScene(Arena, BuildArena);
            Engine.RegisterScene(Podium, BuildPodium);
            Engine.RegisterScene(MainMenu, End.BuildMainMenu);
            // The prefabs come before Hud.Prefabs at the end of Lobby, which looks up "Player"
            // under Engine.PrefabRoot.
            Prefabs();

            // With no parent, the lobby is a root object.
            GameObject lobby = Parts.Make("Lobby", null);
            GameGeneralData general = ScriptableObject.CreateInstance<GameGeneralData>();
            general.teamSetupDatas = new TeamSetupData[2];
            for (int i = 0; i < 2; i++)
            {
                general.teamSetupDatas[i] = ScriptableObject.CreateInstance<TeamSetupData>();
                // The team ids come from i + 1, so they are 1 and 2. The team colour and highlight
                // colour are the same.
                general.teamSetupDatas[i].teamId = (byte)(i + 1);
                general.teamSetupDatas[i].color = general.teamSetupDatas[i].HighLightColor = Colors[i];
                general.teamSetupDatas[i].mat = new Material(Shader.Find("Standard"));
            }
            general.playerSetupDatas = new PlayerSetupData[Colors.Length];
            for (int i = 0; i < Colors.Length; i++)
            {
                PlayerSetupData setup = ScriptableObject.CreateInstance<PlayerSetupData>();
                setup.name = "Player" + (i + 1);
                setup.texture = Parts.Texture();
                setup.Icon = Parts.Sprite();
                setup.IconBg = Parts.Sprite();
                setup.LifeSprite = Parts.Sprite();
                setup.colorPalette = ScriptableObject.CreateInstance<PlayerColorPalette>();
                setup.colorPalette.mainBodyColor = setup.colorPalette.mainUiColor = setup.colorPalette.ringColor = Colors[i];
                setup.colorPalette.UiHighlight = setup.colorPalette.scorePanelBackground = Colors[i];
                // i % 2 alternates teams: Player1, Player3 and Player5 join team 1, and Player2,
                // Player4 and Player6 join team 2.
                setup.teamSetupData = general.teamSetupDatas[i % 2];
                general.playerSetupDatas[i] = setup;
            }
            GameObject hud = Parts.Prefab("HudParts");
            // All five HUD pieces are children of one "HudParts" prefab, filled once after every
            // piece is made.
            general.playerLivePanelPrefab = Parts.Make("PlayerLivePanel", hud.transform, typeof(RectTransform), typeof(PlayerLivePanel));
            general.lifePrefab = Parts.Make("Life", hud.transform, typeof(RectTransform), typeof(Image), typeof(PointPlayerPanel));
            general.roundPointPrefab = Parts.Make("RoundPoint", hud.transform, typeof(RectTransform), typeof(RoundPointPanel));
            general.modifiersPrefab = Parts.Make("Modifier", hud.transform, typeof(RectTransform), typeof(ModifierUIPlayer));
            general.scoreBoardPointPrefab = Parts.Make("ScoreBoardPoint", hud.transform, typeof(RectTransform), typeof(ScoreBoardPoint));
            Parts.Fill(hud);
            // PlayerView.Build receives general once its team, player and HUD prefab data are set.
            PlayerView.Build(general);

            List<MultiplayerModeData> modes = new List<MultiplayerModeData>();
            // Three modes are made. modes[0], Duel, becomes the current mode and gets the round
            // clock in Hud.Prefabs.
            foreach (MultiplayerGameMode kind in new[] { MultiplayerGameMode.Duel, MultiplayerGameMode.Sumo, MultiplayerGameMode.Goalie })
            {
                MultiplayerModeData mode = ScriptableObject.CreateInstance<MultiplayerModeData>();
                mode.name = mode.displayName = kind.ToString();
                mode.multiplayerGameMode = kind;
                mode.playerHasLives = true;
                // Every mode gets 3 lives, a maximum score of 5 and 120 seconds.
                mode.playerMaxLives = 3;
                mode.maxScore = 5;
                mode.gameDuration = 120f;
                mode.displayPlayerScoreEvent = true;
                mode.useHoleIndicator = true;
                modes.Add(mode);
            }

            GameType gameType = lobby.AddComponent<GameType>();
            gameType.gameGeneralData = general;
            gameType.SetMutliplayerGameModeData(modes[0]);
            lobby.AddComponent<GameModeInventory>().MultiplayerModes.AddRange(modes);
            ModifierDataInventory inventory = lobby.AddComponent<ModifierDataInventory>();
            // One ModifierData is made for each value of the enum and named after it.
            foreach (ModifierDataType type in Enum.GetValues(typeof(ModifierDataType)))
            {
                ModifierData data = ScriptableObject.CreateInstance<ModifierData>();
                data.name = type.ToString();
                data.Type = type;
                data.hasSoundEffect = true;
                Parts.Fill(data, null, new GameObject[0], 0);
                inventory.modifierDatas.Add(data);
            }
            lobby.AddComponent<AddressableSceneManager>();
            lobby.AddComponent<AchivementsManager>();
            lobby.AddComponent<GameDataLoader>();
            Match.Pickables(lobby.GetComponent<GameDataLoader>());
            ClientGSHolder holder = lobby.AddComponent<ClientGSHolder>();
            // On either build path, one of these two fields is null and the other is set.
            holder.server = server;
            holder.clientGS = clientGS;

            List<PlayerMatchInfo> players = new List<PlayerMatchInfo>();
            for (int i = 0; i < playerCount; i++)
            {
                // PlayerId and InputId share the loop index. A playerCount of 2 gives ids 0 and 1,
                // named "Player 1" and "Player 2".
                players.Add(new PlayerMatchInfo { PlayerId = (byte)i, InputId = i, Name = "Player " + (i + 1) });
            }
            lobby.AddComponent<MatchInfoHolder>().SetMatchInfo(Arena, LoadingSceneMode.Single, players, 0);
            // ScoreRules.Lobby receives the Arena builder itself.
            ScoreRules.Lobby(BuildArena);
            // This runs last, once both the player prefab and general's live panel prefab exist.
            Hud.Prefabs(general, Engine.PrefabRoot.Find("Player").gameObject, modes[0]);
        }

        // The player and ball prefabs, the crowd member and the HUD pieces the code loads through Addressables.
        private static void Prefabs()
        {
            Parts.Loaded.UnionWith(new[] { typeof(PlayerItemClient), typeof(BallItemClient), typeof(Spectator), typeof(PlayerSpawnAlert), typeof(PlayerScorePanel), typeof(PlayerVoteToken) });
            GameObject player = Parts.Prefab("Player", typeof(PlayerItemClient), typeof(PlayerQueueClient), typeof(PlayerKickClient),
                typeof(PlayerSkinClient), typeof(PlayerBlink), typeof(HDRumbleController), typeof(PlayerEffectManagerClient),
                typeof(PlayerSoundManager), typeof(PlayerFXManager), typeof(PlayerAnimatorManager), typeof(SoundPlayer));
            // The model is built before Parts.Fill and serves as both model and modelForSpin.
            GameObject model = Model(player);
            player.GetComponent<PlayerItemClient>().model = model;
            player.GetComponent<PlayerItemClient>().modelForSpin = model;
            Parts.Make("TargetIndicator", player.transform, typeof(PlayerTargetIndicator), typeof(Shapes.Line));
            Parts.Make("Ring", player.transform, typeof(RectTransform), typeof(Image), typeof(PlayerRing));
            Parts.Make("ModifierCanvas", player.transform, typeof(RectTransform), typeof(Canvas), typeof(PlayerModifierCanvas));
            // A timer ball's countdown can sit on the player: it blinks the body.
            TimerExploseBallClient timer = player.AddComponent<TimerExploseBallClient>();
            // The player's copy of the timer component blinks the body renderer of the model built
            // above.
            timer.isPlayer = true;
            timer.skinnedMeshRenderer = model.GetComponentInChildren<SkinnedMeshRenderer>();
            Parts.Fill(player);
            // Kick.Player runs after Parts.Fill, as its own comment requires.
            Kick.Player(player);
            Parts.Set(player.GetComponent<PlayerProps>(), "TestProp", null);
            // The Animator added here is the one Hud.Prefabs later gives a controller.
            player.GetComponentInChildren<PlayerModifierCanvas>(true).modifierIconPrefab.gameObject.AddComponent<Animator>();
            BoneTracker shieldTracker = player.GetComponent<PlayerFXManager>().shield.AddComponent<BoneTracker>();
            // The shield's tracker follows the model's transform.
            Parts.Set(shieldTracker, "targetBone", model.transform);
            Addressables.Register("playerPrefab", player);

            foreach (PreSpawnBallType type in Enum.GetValues(typeof(PreSpawnBallType)))
            {
                // Each ball prefab is named after its type plus "Client". BuildArena's pool
                // references and the registration below use the same key.
                GameObject ball = Parts.Prefab(type + "Client", typeof(BallItemClient));
                Parts.Make("Model", ball.transform, typeof(MeshRenderer));
                // GetChild(0) is the "Model" child made on the line above, since the new prefab
                // has no other child yet. Kick.Ball then runs before Parts.Fill, as its comment
                // requires.
                ball.GetComponent<BallItemClient>().model = ball.transform.GetChild(0).gameObject;
                Kick.Ball(ball, type);
                Parts.Fill(ball);
                Addressables.Register(type + "Client", ball);
            }

            GameObject spectator = Parts.Prefab("Spectator", typeof(Spectator));
            Parts.Fill(spectator);
            Addressables.Register("crowdPrefab", spectator);
            CrowdCameraSound.Prefabs();

            GameObject alert = Parts.Prefab("SpawnAlert", typeof(RectTransform), typeof(PlayerSpawnAlert));
            alert.GetComponent<PlayerSpawnAlert>().background = Parts.Make("Background", alert.transform, typeof(RectTransform), typeof(Image));
            Parts.Fill(alert);
            Addressables.Register("spawnAlert", alert);

            GameObject scorePanel = Parts.Prefab("PlayerScorePanel", typeof(RectTransform), typeof(PlayerScorePanel), typeof(SoundPlayer));
            PlayerToken token = Parts.Make("Token", scorePanel.transform, typeof(RectTransform), typeof(PlayerToken)).GetComponent<PlayerToken>();
            token.rankDisplayToken = Parts.Make("RankToken", token.transform, typeof(RectTransform)).GetComponent<RectTransform>();
            Parts.Make("Rank", token.rankDisplayToken, typeof(TMPro.TextMeshProUGUI));
            Parts.Fill(scorePanel);
            Addressables.Register("playerScorePanel", scorePanel);

            GameObject voteToken = Parts.Prefab("PlayerVoteToken", typeof(RectTransform), typeof(PlayerVoteToken));
            Parts.Fill(voteToken);
            Addressables.Register("playerVoteToken", voteToken);
        }

        // A player's model: its body, its face (a texture for every expression) and the props worn on the body.
        private static GameObject Model(GameObject player)
        {
            GameObject model = Parts.Make("Model", player.transform, typeof(Animator));
            SkinnedMeshRenderer body = Parts.Make("Body", model.transform, typeof(SkinnedMeshRenderer)).GetComponent<SkinnedMeshRenderer>();
            body.sharedMaterials = new[] { new Material(Shader.Find("Standard")) };
            MeshRenderer faceRenderer = Parts.Make("Face", model.transform, typeof(Face), typeof(MeshRenderer)).GetComponent<MeshRenderer>();
            // Body and face share one material array.
            faceRenderer.sharedMaterials = body.sharedMaterials;
            Face face = faceRenderer.GetComponent<Face>();
            face.faceRenderer = faceRenderer;
            face.faceBank = ScriptableObject.CreateInstance<FaceBank>();
            foreach (string id in new[] { "Smiling_01", "Smiling_02", "Scared_01", "Scared_02", "Angry_01", "Ko_01", "Blinking_02" })
            {
                // The eyes and mouth banks share one texture per expression id.
                face.faceBank.eyesTextures[id] = face.faceBank.mouthTextures[id] = Parts.Texture();
            }
            PlayerProps props = player.AddComponent<PlayerProps>();
            Parts.Set(props, "body", body);
            foreach (string prop in new[] { "headBand", "wristBand" })
            {
                Parts.Set(props, prop, Parts.Prefab(prop, typeof(SkinnedMeshRenderer)));
            }
            // The crown has its material, textured from its pack of two each time it is worn.
            GameObject crown = Parts.Prefab("crownPrefab", typeof(SkinnedMeshRenderer), typeof(PropTexture));
            // The crown gets its own material, separate from the body's.
            crown.GetComponent<SkinnedMeshRenderer>().sharedMaterials = new[] { new Material(Shader.Find("Standard")) };
            PropTexturePack pack = ScriptableObject.CreateInstance<PropTexturePack>();
            Parts.Set(pack, "possibleTextures", new List<Texture> { Parts.Texture(), Parts.Texture() });
            Parts.Set(crown.GetComponent<PropTexture>(), "texturePack", pack);
            Parts.Set(props, "crownPrefab", crown);
            return model;
        }

        // The level scene: the managers on their objects, the HUD canvas, the sound and FX managers, a camera.
        private static void BuildArena()
        {
            GameObject manager = Parts.Make("LevelManager", null, typeof(LevelManagerClient), typeof(BoxCollider), typeof(SoundPlayer));
            Parts.Make("Pool", manager.transform, typeof(PoolManagerClient));
            Parts.Make("Spawners", manager.transform, typeof(BallSpawnerManagerClient));
            Parts.Make("Crowd", manager.transform, typeof(CrowdManager));
            List<AssetReferenceGameObject> balls = new List<AssetReferenceGameObject>();
            foreach (PreSpawnBallType type in Enum.GetValues(typeof(PreSpawnBallType)))
            {
                balls.Add(new AssetReferenceGameObject(type + "Client"));
            }
            // The pool's references use the same type plus "Client" keys that Prefabs registers.
            Parts.Set(manager.GetComponentInChildren<PoolManagerClient>(), "ballsPrefabAssetsRef", balls);

            LevelData levelData = ScriptableObject.CreateInstance<LevelData>();
            Parts.Make("LevelData", null, typeof(LevelDataHolder)).GetComponent<LevelDataHolder>().levelData = levelData;

            GameObject ui = Parts.Make("UI", null, typeof(UIManager));
            GameObject canvas = Parts.Make("Canvas", ui.transform, typeof(RectTransform), typeof(Canvas));
            UIManager uiManager = ui.GetComponent<UIManager>();
            uiManager.playerPanelHolders = new List<Transform>();
            // Four panel holders are made; Hud.Arena moves them into its LivePanels row.
            for (int i = 0; i < 4; i++)
            {
                uiManager.playerPanelHolders.Add(Parts.Make("PanelHolder" + (i + 1), canvas.transform, typeof(RectTransform)).transform);
            }
            GameObject pause = Parts.Make("PauseCanvas", canvas.transform, typeof(RectTransform), typeof(PauseManager));
            pause.GetComponent<PauseManager>().multiplayerMenu = Parts.Make("Menu", pause.transform, typeof(RectTransform), typeof(Image));
            // The pause canvas starts inactive, and Print reports the pause menu only while it is
            // active.
            pause.SetActive(false);

            // Two scoreboards are made: the plain one and the LED screen's copy.
            ScoreBoard("ScorePanel", false);
            ScoreBoard("LedScreenScorePanel", true);
            Parts.Make("Sound", null, typeof(SoundManagerDralaLio), typeof(SoundPlayer));
            Parts.Make("LevelSound", null, typeof(LevelSoundManager), typeof(SoundPlayer));
            Parts.Make("Fx", null, typeof(FxManagerClient), typeof(SoundPlayer));
            Parts.Make("SpecialRules", null, typeof(SpecialRulesManager_Client));
            Parts.Make("Arena", null, typeof(FloorManagerClient), typeof(LedPanelManager), typeof(LedScreenManager));
            Parts.Make("PressurePlate", null, typeof(ButtonControllerClient), typeof(SoundPlayer));
            Parts.Make("TrapDoor", null, typeof(TrapDoorClient), typeof(SoundPlayer));
            Parts.Make("PostCard", canvas.transform, typeof(RectTransform), typeof(PostCardLoadingScreen), typeof(SoundPlayer));
            uiManager.startGameCanvas = Parts.Make("StartGame", canvas.transform, typeof(RectTransform), typeof(UIGameStart));
            Parts.Make("CountDown", canvas.transform, typeof(RectTransform), typeof(UICountDown));
            Parts.Make("Tutorial", canvas.transform, typeof(RectTransform), typeof(CanvasTutorial));
            // The MainCamera tag lets Camera.main find this camera. Kick.Arena, further down, adds
            // the shake and zoom components through Camera.main.
            Parts.Make("Main Camera", null, typeof(Camera)).tag = "MainCamera";
            CrowdCameraSound.Scene(manager);
            // Hud.Arena adds the Rewired input module to this EventSystem.
            Parts.Make("EventSystem", null, typeof(EventSystem));
            ArenaProps.Build();
            // Kick.Arena runs before Parts.Fill, as its comment requires.
            Kick.Arena(manager);

            // Filling comes before ScoreRules.Arena and Hud.Arena, which work on the filled
            // components.
            Parts.Fill(SceneRoots());
            ScoreRules.Arena();
            Hud.Arena(uiManager);
        }

        // The scoreboard with its panels and mode vote; the LED screen's copy mirrors it and ends the vote.
        private static void ScoreBoard(string name, bool led)
        {
            ScorePanelManager scores = Parts.Make(name, null, typeof(RectTransform), typeof(Canvas), typeof(ScorePanelManager)).GetComponent<ScorePanelManager>();
            scores.isLedScreenScorePanelManager = led;
            scores.holder = Parts.Make("Holder", scores.transform, typeof(RectTransform));
            scores.PanelGroup = Parts.Make("Panels", scores.holder.transform, typeof(RectTransform), typeof(VerticalLayoutGroup), typeof(ScorePanelHolder)).GetComponent<VerticalLayoutGroup>();
            // The ScorePanelHolder sits on the same object as the VerticalLayoutGroup.
            scores.scorePanelHolder = scores.PanelGroup.GetComponent<ScorePanelHolder>();
            scores.gameModeVoteManager = Parts.Make("Vote", scores.transform, typeof(RectTransform), typeof(GameModeVoteManager)).GetComponent<GameModeVoteManager>();
            scores.gameModeVoteManager.isLedScreen = led;
            scores.gameModeVoteManager.options = new List<GameModeVoteOption>();
            // Three vote options are made, as many as the modes Lobby creates.
            for (int i = 0; i < 3; i++)
            {
                scores.gameModeVoteManager.options.Add(Parts.Make("Option" + (i + 1), scores.gameModeVoteManager.transform, typeof(RectTransform), typeof(GameModeVoteOption)).GetComponent<GameModeVoteOption>());
            }
            // The vote starts hidden.
            scores.gameModeVoteManager.gameObject.SetActive(false);
        }

        private static void BuildPodium()
        {
            GameObject player = Parts.Prefab("PlayerPodium", typeof(PlayerPodium), typeof(PlayerSkinClient), typeof(SoundPlayer));
            Model(player);
            // This sets isPodium on the PlayerProps that Model adds.
            player.GetComponent<PlayerProps>().isPodium = true;
            Parts.Make("Ring", player.transform, typeof(RectTransform), typeof(Image), typeof(PlayerRing));
            Parts.Fill(player);
            Parts.Set(player.GetComponent<PlayerProps>(), "TestProp", null);
            GameObject podium = Parts.Make("Podium", null, typeof(Podium));
            Podium script = podium.GetComponent<Podium>();
            script.playerPref = player;
            script.positions = new List<Transform>();
            for (int i = 0; i < 8; i++)
            {
                script.positions.Add(Parts.Make("Place" + (i + 1), podium.transform).transform);
                // x is 2i and y is 3 - min(i, 3). i = 0 gives (0, 3), i = 1 gives (2, 2) and i = 2
                // gives (4, 1). From i = 3 on, y is 0, so i = 7 gives (14, 0).
                script.positions[i].position = new Vector3(i * 2f, 3f - Math.Min(i, 3), 0f);
            }
            Parts.Make("Main Camera", null, typeof(Camera)).tag = "MainCamera";
            Parts.Make("EventSystem", null, typeof(EventSystem));
            Parts.Make("Sound", null, typeof(SoundManagerDralaLio), typeof(SoundPlayer));
            Parts.Fill(SceneRoots());
            // End.Podium receives the Podium script once the scene is filled.
            End.Podium(script);
        }

        private static GameObject[] SceneRoots()
        {
            // sceneCount - 1 picks the last scene in SceneManager's list, the one being built.
            return SceneManager.GetSceneAt(SceneManager.sceneCount - 1).GetRootGameObjects();
        }
    }
}
