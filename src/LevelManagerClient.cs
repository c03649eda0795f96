/*
 * Runs the client side of a match: it builds one player object per match entry, picks an online or
 * offline sender and listener pair, and each frame advances a fixed-rate tick loop that sends
 * player inputs and periodic time-sync requests. Snapshots handed in by the listener are stored in
 * the interpolator, and Render then reads a delayed snapshot to create, update or release ball and
 * pickable views. The many public event methods resolve byte ids through the shared Players, Balls
 * and Holes dictionaries and fire properties, effects or global events on what they find. Changes
 * to State drive the level phases, from spawning player views to waiting for a button press. Start
 * depends on Initialize having stored the match info.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using Rewired;
using UnityEngine;
using MoreMountains.TopDownEngine;
using DralaLio.BallComponent;
using DralaLio.UI;
using DralaLio.Modifiers;
using UnityEngine.SceneManagement;
using MoreMountains.Feedbacks;
using UnityEngine.ResourceManagement.AsyncOperations;
using UnityEngine.AddressableAssets;
using UnityEngine.Events;
using DralaLio.SpecialRules;
using FMODUnity;

/// <summary>
/// Derives from SingletonMB and overrides its Initialize and Shutdown hooks for setup and teardown;
/// Unity's Start, Update, OnEnable and OnDisable do the rest of the per-scene work.
/// </summary>
public class LevelManagerClient : SingletonMB<LevelManagerClient>
{
    /// <summary>
    /// OnEnable starts the async load of this reference, and OnAddressableLoaded copies the loaded
    /// prefab's PlayerItemClient into PlayerPrefab.
    /// </summary>
    [SerializeField] private AssetReferenceGameObject _playerPrefabAssetRef;
    /// <summary>
    /// Stays unset until the Addressables load succeeds; InstantiatePlayableCharacters clones it
    /// for every match player, so the load must finish before the SpawnClientPlayers state arrives.
    /// </summary>
    public PlayerItemClient PlayerPrefab;
    /// <summary>
    /// Start and StartGame reach this through the null-conditional operator, so it may be left
    /// unassigned there, but PlayerActionType calls it directly.
    /// </summary>
    [SerializeField] private CrowdManager crowdManager;
    /// <summary>
    /// Render takes ball views from this pool and gives them back when a ball leaves the snapshot.
    /// </summary>
    [SerializeField] private PoolManagerClient poolManager;
    [SerializeField] private BallSpawnerManagerClient spawnerManager;
    
    private ScorePanelManager scorePanelManager;
    private FxManagerClient globalFxManager;

    public SpecialRulesManager_Client SpecialRulesManager { get; private set; }

    /// <summary>
    /// OnStateChange is subscribed to this property in Start and removed in Shutdown; each new
    /// value is dispatched through its switch.
    /// </summary>
    public Property<GameState> State = new Property<GameState>();
    /// <summary>
    /// Keyed by the peer id from the match info and filled once by InitPlayers; PlayersMatch holds
    /// the same objects in match-info order, and PlayersItem holds their views in that same order.
    /// </summary>
    public Dictionary<byte, PlayerClient> Players = new Dictionary<byte, PlayerClient>();
    public List<PlayerClient> PlayersMatch = new List<PlayerClient>();
    public List<PlayerItemClient> PlayersItem = new List<PlayerItemClient>();

    // Balls
    public Dictionary<byte, BallItemClient> Balls = new Dictionary<byte, BallItemClient>();
    /// <summary>
    /// Pickable views keyed by snapshot id; Render adds and drops entries to mirror each snapshot.
    /// </summary>
    public Dictionary<byte, PickableObjectClient> Pickables = new Dictionary<byte, PickableObjectClient>();
    /// <summary>
    /// Read by the Hole_ event methods, each of which logs a warning and does nothing when the id
    /// is missing.
    /// </summary>
    public Dictionary<byte, HoleClient> Holes = new Dictionary<byte, HoleClient>();

    /// <summary>
    /// Highest snapshot TickId received so far; it only grows, so a late, older snapshot never
    /// moves it back.
    /// </summary>
    public uint LastStateReceivedId { get; private set; }

    /// <summary>
    /// Set only by end-of-round score updates, and read by GetPlayerWithMaxScores, which needs it
    /// set first.
    /// </summary>
    public Dictionary<byte, int> globalScores;

    /// <summary>
    /// Starting at the full delay makes the first processed tick send a time-sync request at once
    /// instead of waiting a whole interval.
    /// </summary>
    private uint timeSyncPacketCounter = delayBetweenTimeSyncPacket;
	
	/// <summary>
	/// Number of ticks already run; Update compares it with the clock to know how many ticks are
	/// still due.
	/// </summary>
	public uint TickId;
    /// <summary>
    /// Caps the ticks run in one frame, so after a long stall the client skips ahead instead of
    /// running a burst of catch-up ticks.
    /// </summary>
    private const uint maxTicksToProcess = 20;
    /// <summary>
    /// In milliseconds, matched against a counter that grows by TickRateMs per tick; with a 20 ms
    /// tick, for example, the counter goes 0, 20 … 2000 and a request leaves every 101 ticks.
    /// </summary>
    private const uint delayBetweenTimeSyncPacket = 2000;
    
    public TimeDataClient TimeData = new TimeDataClient();
    public GameStateInterpolator Interpolator = new GameStateInterpolator();

    public GameGeneralData GameGeneralData { get; private set; }
    public MultiplayerModeData GameModeData { get; private set; }

    public bool UseLevelBounds = true;
    public Collider BoundsCollider { get; protected set; }

    /// <summary>
    /// Scratch list reused for balls and then pickables in each Render; it is cleared after each
    /// use so ids never carry over.
    /// </summary>
    private List<byte> _tempToRemove = new List<byte>();

    /// <summary>
    /// Scene that receives every runtime-created ball, pickable and player view.
    /// </summary>
    private Scene clientScene;
    
    /// <summary>
    /// Read in Initialize and kept for InitPlayers and for the scene path in GameVoteEnded.
    /// </summary>
    private MatchInfoData startMatchInfo;
    public bool isTieBreaker;
    public byte[] tieBreakPlayerIds;
    /// <summary>
    /// Element mode destroys the whole root hierarchy and returns before clientScene and the game
    /// data are set, so nothing after this line runs for that manager.
    /// </summary>
    protected override void Initialize()
    {
        startMatchInfo = MatchInfoHolder.Instance.GetMatchInfo();
        
        if (startMatchInfo.LoadingSceneMode == LoadingSceneMode.Element)
        {
            Destroy(transform.root.gameObject);
            return;
        }
        
        // Additive mode creates a new scene named after the first loaded scene plus " Client",
        // registers it as the scene to unload, and moves this root into it so runtime objects live
        // apart from the level scene.
        if (startMatchInfo.LoadingSceneMode == LoadingSceneMode.Additive)
        {
            // Dirty test : instead of addressable scene manager, we load without addressable and without loading indicator
            clientScene = SceneManager.CreateScene(SceneManager.GetSceneAt(0).name + " Client");
            AddressableSceneManager.Instance.sceneToUnloadBis = clientScene;

            SceneManager.MoveGameObjectToScene(transform.root.gameObject, clientScene);
        }
        else
        {
            // Any other mode keeps objects in the scene already holding this manager.
            clientScene = gameObject.scene;
        }

        GameGeneralData = GameType.Instance.gameGeneralData;
        GameModeData = GameType.Instance.gameModeData;
    }

    public void LoadAssets()
    {
        // Completed fires once the load finishes; the handler keeps the result only on success.
        _playerPrefabAssetRef.LoadAssetAsync<GameObject>().Completed += OnAddressableLoaded;
    }

    public void OnAddressableLoaded(AsyncOperationHandle<GameObject> handle)
    {
        // A failed or unfinished load leaves PlayerPrefab as it was.
        switch (handle.Status)
        {
            case AsyncOperationStatus.Succeeded:
                PlayerPrefab = handle.Result.GetComponent<PlayerItemClient>();
                break;
            default:
                break;
        }
    }
    
    void Start()
    {
        // Online is decided only by whether the holder has a clientGS; without one, offline sender
        // and listener classes stand in for the network.
        clientGS = ClientGSHolder.Instance.clientGS;
        online = (clientGS != null);

        if (online)
        {
            Sender = new ClientSenderOnline(clientGS);
            Listener = new ClientListenerOnline(this);
            // The listener is registered with clientGS before PlayerJoined is sent, so answers to
            // that message have somewhere to go.
            clientGS.SetServiceGameListenerClient(Listener);
            
            Sender.PlayerJoined();
        }
        else
        {
            Sender = new ClientSenderOffline();
            Listener = new ClientListenerOffline(this);
            Sender.PlayerJoined();
        }

        SpecialRulesManager = SpecialRulesManager_Client.Instance;
        scorePanelManager = ScorePanelManager.Instance;
        globalFxManager = FxManagerClient.Instance;
        
        State.AddEvent(OnStateChange); // AddEvent After LateInitialize !
        
        // Players must be filled before the next line, which reports Players.Count to FMOD.
        InitPlayers();
        // Set Max Player 
        RuntimeManager.StudioSystem.setParameterByName("Max Player Count", Players.Count);
        
        // Need to be at the end to have availlable data on specialRules side
        SpecialRulesManager.CallOnInit(this);
        
        LevelSoundManager.Instance.Init();
        
        scorePanelManager.Init(this);

        crowdManager?.LoadAssetsAndSpawnCrowd();
        
        // TimeData starts last, so Update's tick count is measured from the end of setup.
        TimeData.Init();
    }
    
    private void InitPlayers()
    {
        // Each match entry becomes a player: offline, every player is local and keeps its own
        // input id; online, only the entry whose id equals the local peer id is local and all the
        // others are remote.
        List<PlayerMatchInfo> matchInfos = startMatchInfo.PlayersInfos;
        PlayerSetupData[] playerSetupDataArray = GameGeneralData.playerSetupDatas;

        for (int i = 0; i < matchInfos.Count; i++)
        {
            PlayerMatchInfo playerMatchInfo = matchInfos[i];
            byte peerId = playerMatchInfo.PlayerId;
            int inputId = playerMatchInfo.InputId;
            string name = playerMatchInfo.Name;
            // The peer id indexes playerSetupDatas directly, so every id must be below that
            // array's length.
            PlayerSetupData playerSetupData = playerSetupDataArray[peerId];
            PlayerClient player;

            if (!online) // No server, controlling player localy
            {
                player = new PlayerClientLocalOffline(this, peerId, name, playerSetupData, inputId);
            }
            else if (clientGS.GetLocalPeerId() == peerId) // Local player
            {
                player = new PlayerClientLocalOnline(this, peerId, name, playerSetupData);
            }
            else // Remote player
            {
                player = new PlayerClientRemote(this, peerId, name, playerSetupData);
            }

            // Dictionary.Add throws on a repeated peer id, so match entries must have distinct
            // ids.
            Players.Add(peerId, player);
            PlayersMatch.Add(player);
        }
    }

    public void SetTieBreak(bool isTieBreaker, byte[] playersForTieBreak)
    {
        // Stored for FilteredPlayerForTieBreak; the id array is kept by reference, not copied.
        this.isTieBreaker  = isTieBreaker;
        tieBreakPlayerIds = playersForTieBreak;
    }
    
    public List<PlayerClient> FilteredPlayerForTieBreak()
    {
        // Callers get null, not an empty list, outside a tie-break.
        if (isTieBreaker == false)
            return null;

        // Removals happen on a copy so PlayersMatch can be enumerated safely by index; with match
        // ids 0, 1, 2, 3 and tie-break ids {1, 3}, the result is players 1 and 3 in match order.
        List<PlayerClient> filteredPlayers = new List<PlayerClient>(PlayersMatch);
        for (int i = 0; i < PlayersMatch.Count; i++)
        {
            if (tieBreakPlayerIds.Contains(PlayersMatch[i].PlayerId) == false)
            {
                filteredPlayers.Remove(PlayersMatch[i]);
            }
        }

        return filteredPlayers;
    }

    public void TeamSetupData(Dictionary<byte, byte> teams)
    {
        // Builds a teamId lookup from the general data; a repeated teamId there makes Add throw.
        Dictionary<byte, TeamSetupData> teamSetupData = new Dictionary<byte, TeamSetupData>();
        
        // Get teams data
        for (int i = 0; i < GameGeneralData.teamSetupDatas.Length; i++)
        {
            TeamSetupData teamData = GameGeneralData.teamSetupDatas[i];
            teamSetupData.Add(teamData.teamId, teamData);
        }
        
        foreach (var team in teams)
        {
            // Player ids not in Players are skipped, but a team value missing from the lookup
            // throws KeyNotFoundException from the indexer.
            if (Players.TryGetValue(team.Key, out PlayerClient player))
            {
                player.SetupData.teamSetupData = teamSetupData[team.Value];
                
                // The same byte is both the lookup key and the Team enum value.
                player.SetTeam((Team) team.Value);
            }
        }
    }

    public List<PlayerItemClient> GetPlayersFromTeam(TeamSetupData teamData)
    {
        List<PlayerItemClient> list = new List<PlayerItemClient>();
        // Compares by teamId, so every view's player must already have team data from
        // TeamSetupData.
        for (int i = 0; i < PlayersItem.Count; i++)
        {
            var item = PlayersItem[i];
            if (item.Player.SetupData.teamSetupData.teamId == teamData.teamId)
            {
                list.Add(item);
            }
        }
        return list;
    }

    void Update()
    {
        // Process elapsed ticks
        for (int i = 0; i < PlayersMatch.Count; i++)
        {
            // UpdateFrame runs once per rendered frame for every player, before any ticks are due.
            PlayersMatch[i].UpdateFrame();
        }
        
        // Ticks due are elapsed milliseconds over the tick length minus ticks already run; with
        // TimeMs 10000, a 20 ms tick and TickId 470, 30 are due, so TickId jumps by 10 to 480 and
        // 20 ticks run, ending at 500.
        uint ticksToProcess = TimeData.TimeMs / global::TimeData.TickRateMs;
        // This is unsigned arithmetic: if TickId is ahead of the clock the result wraps to a huge
        // value, the cap branch wraps too, and TickId ends 20 ticks behind the clock before those
        // 20 ticks run.
        ticksToProcess -= TickId;

        if (ticksToProcess > maxTicksToProcess)
        {
            TickId += ticksToProcess - maxTicksToProcess;
            ticksToProcess = maxTicksToProcess;
        }

        for (int i = 0; i < ticksToProcess; i++)
        {
            if (online)
            {
                // clientGS is stepped once per tick, before the tick sends its inputs, so network
                // work follows the tick rate and not the frame rate.
                clientGS.Update();
            }
            Tick();
            TickId++;
        }

        // Any controller holding A or B clears the flag and plays the UI press sound; GetButton
        // reads the held state, so the check repeats each frame until a press is seen.
        if (waitForPressA)
        {
            bool found = false;
            for (int i = 0; i < ReInput.players.playerCount; i++)
            {
                var player = ReInput.players.GetPlayer(i);
                if (player.GetButton("ButtonA"))
                {
                    found = true;
                }
                if (player.GetButton("ButtonB"))
                {
                    found = true;
                }
            }

            if (found)
            {
                waitForPressA = false;
                UIManager.Instance.PlayUiPressedSound();
            }
        }
        // Render runs every frame after the ticks, so views always show the latest state the
        // interpolator can give.
        Render();
    }

    /// <summary>
    /// Set by the two waiting-for-press states in OnStateChange and cleared only by Update once a
    /// button is seen.
    /// </summary>
    public bool waitForPressA = false;
    
    void Tick()
    {
        // Inputs for this tick are sent before the time-sync check.
        SendInputs();
        TimeSyncPacket();
    }

    void SendInputs()
    {
        foreach (PlayerClient player in PlayersMatch)
        {
            // Every match player ticks, whether it is local, remote or offline.
            player.Tick(0);
        }
    }

    void TimeSyncPacket()
    {
        // Reset to zero right after sending, so the counter then climbs by TickRateMs until it
        // reaches the delay again.
        if (timeSyncPacketCounter >= delayBetweenTimeSyncPacket)
        {
            timeSyncPacketCounter = 0;
            Sender.TimeSyncRequest(TimeData.TimeMs);
        }
        else
        {
            timeSyncPacketCounter +=  global::TimeData.TickRateMs;
        }
    }

    void Render()
    {
        // The interpolator is read at the delayed time from TimeData, not at the newest snapshot.
        GameSnapshot actualGameSnapshot = Interpolator.Get(this.TimeData.TimeStateDelay);

        // Update players
        foreach (KeyValuePair<byte, PlayerItemState> item in actualGameSnapshot.PlayersStates)
        {
            PlayerClient player;
            // States for ids not in Players are ignored.
            if (Players.TryGetValue(item.Key, out player))
            {
                player.SetPlayerItemState(item.Value);
            }
        }

        // Update balls
        foreach (KeyValuePair<byte, BallItemState> item in actualGameSnapshot.BallsStates)
        {
            byte ballId = item.Key;
            
            BallItemClient ball;
            // A new ball id gets a view from the pool keyed by its type name plus "Client", moved
            // into clientScene, given its id, registered and announced before its first state is
            // applied.
            if (!Balls.TryGetValue(ballId, out ball))
            {
                PreSpawnBallType ballType = BallIdGenerator.GetBallType(ballId);
                ball = poolManager.GetBallFromPool($"{ballType.ToString()}Client", item.Value.Position);
                SceneManager.MoveGameObjectToScene(ball.gameObject, clientScene);

                ball.Init(ballId);
                Balls.Add(ballId, ball);
                
                DralaLioClientEvent.Trigger(DralaLioEventTypes.OnBallSpawned, ball);
            }
            ball.SetState(item.Value);
        }
        // Missing ids are collected first because a Dictionary cannot be changed while its keys
        // are being enumerated.
        foreach (byte item in Balls.Keys)
        {
            if (!actualGameSnapshot.BallsStates.ContainsKey(item))
            {
                _tempToRemove.Add(item);
            }
        }
        
        for (int i = 0; i < _tempToRemove.Count; i++)
        {
            byte ballId = _tempToRemove[i];
            BallItemClient ball = Balls[ballId];
            // The disabled event fires before the pool takes the ball back, so listeners still get
            // the live view.
            DralaLioClientEvent.Trigger(DralaLioEventTypes.OnBallDisabled, ball);
            poolManager.Release(ball);
            Balls.Remove(ballId);
        }
        _tempToRemove.Clear();
        
        
        // Update Pickables
        foreach (KeyValuePair<byte, PickableItemState> item in actualGameSnapshot.PickabalesStates)
        {
            byte pickableId = item.Key;

            PickableObjectClient pickableObjectClient;
            if (!Pickables.TryGetValue(pickableId, out pickableObjectClient))
            {
                // Spawn can return null; such ids are never added, so Spawn is tried again for
                // them on every Render while they stay in the snapshot.
                pickableObjectClient = PickableObjectClient.Spawn(pickableId, item.Value.Position, item.Value.Rotation);
                if (pickableObjectClient == null) // Cloner has no view on the client
                    continue;
                SceneManager.MoveGameObjectToScene(pickableObjectClient.gameObject, clientScene);
                Pickables.Add(pickableId, pickableObjectClient);
            }
            pickableObjectClient.SetState(item.Value);
        }
        foreach (byte item in Pickables.Keys)
        {
            if (!actualGameSnapshot.PickabalesStates.ContainsKey(item))
            {
                _tempToRemove.Add(item);
            }
        }
        
        for (int i = 0; i < _tempToRemove.Count; i++)
        {
            byte pickableId = _tempToRemove[i];
            // Pickables gone from the snapshot are only dropped from the dictionary; no event and
            // no release happen here.
            Pickables.Remove(pickableId);
        }
        _tempToRemove.Clear();
    }

    
    // Instantiate Players
    public void InstantiatePlayableCharacters()
    {
        foreach (var player in PlayersMatch)
        {
            // Every match player gets its own clone, linked both ways with its player and hidden
            // until SpawnPlayer places it through OnSpawn.
            PlayerItemClient playerItem = Instantiate(PlayerPrefab);
            SceneManager.MoveGameObjectToScene(playerItem.gameObject, clientScene);

            playerItem.Init(player);
            player.PlayerItem = playerItem;
            PlayersItem.Add(playerItem);

            playerItem.Show(false);
        }
    }
    
    private void TriggerCameraEvents()
    {
        // The collider is read again on each call; the confiner is sent only when UseLevelBounds
        // is set, and the camera follows PlayersItem[0], so at least one view must already exist.
        BoundsCollider = GetComponent<Collider>();
        if (UseLevelBounds)
        {
            MMCameraEvent.Trigger(MMCameraEventTypes.SetConfiner, null, BoundsCollider);    
        }
        
        MMCameraEvent.Trigger(MMCameraEventTypes.SetTargetCharacter, PlayersItem[0]);
        MMCameraEvent.Trigger(MMCameraEventTypes.StartFollowing);
        MoreMountains.Tools.MMGameEvent.Trigger("Load");
    }
    
    // #*#*#*# NETWORK EVENT #*#*#*#

    public void SendGameState(GameSnapshot snapshot)
    {
        
        // Every snapshot goes to the interpolator, even one older than LastStateReceivedId.
        Interpolator.AddState(snapshot);
        
        if (snapshot.TickId > LastStateReceivedId)
        {
            LastStateReceivedId = snapshot.TickId;
        }
        // TimeData is told the local tick and the newest server tick on every snapshot, whether or
        // not the newest changed.
        this.TimeData.GameStateReceived(TickId, LastStateReceivedId);
    }

    public void SendGameStateDelta(GameSnapshotDelta snapshotDelta)
    {
        // The delta is rebuilt on top of the snapshot it names, so the interpolator must still
        // hold that base tick.
        GameSnapshot gameSnapshot = Interpolator.GetByTickId(snapshotDelta.DeltaTickId).Reconstruct(snapshotDelta);
        
        Interpolator.AddState(gameSnapshot);

        if (gameSnapshot.TickId > LastStateReceivedId)
        {
            LastStateReceivedId = gameSnapshot.TickId;
        }
        this.TimeData.GameStateReceived(TickId, LastStateReceivedId);
    }

    public void Ball_Property_UpdateModel(byte ballId, List<BallModifierType> modifiers)
    {
        // Model updates for balls not in Balls are ignored.
        if (Balls.TryGetValue(ballId, out BallItemClient ball))
        {
            ball.Property_UpdateModel.Fire(modifiers);
        }
    }

    public void SpawnPlayer(byte playerId, Vector3 pos, bool spawnFx = false)
    {
        // The spawn effect plays before the lookup, so it shows even for an unknown player id.
        if (spawnFx)
        {
            PlayPlayerSpawnFx(pos);
        }

        if (!Players.TryGetValue(playerId, out PlayerClient player))
        {
            return;
        }
       
        // The scale is reset to one before OnSpawn places the view at pos.
        player.PlayerItem.transform.localScale = Vector3.one;
        player.PlayerItem.OnSpawn(pos);
        DralaLioClientEvent.Trigger(DralaLioEventTypes.OnPlayerSpawned, player.PlayerItem);
    }

    public void PlayerKillEvent(byte ballId, Vector3 pos)
    {
        globalFxManager.SpikePlayerKillEvent(pos); 
    }
    
    public void DodgeBall_UpdateImpact(byte ballId, Team team)
    {
        if (!Balls.TryGetValue(ballId, out BallItemClient ball))
            return;

        // The component is looked for under the ball; a ball without one does nothing.
        DodgeBallClient dodgeBall = ball.GetComponentInChildren<DodgeBallClient>();
        dodgeBall?.UpdateImpactEvent(team);
    }
    
    public void SpikeBall_Retract(byte ballId)
    {
        if (!Balls.TryGetValue(ballId, out BallItemClient ball))
            return;

        // Same child lookup as the dodge ball case; balls without a SpikeBallClient ignore the
        // call.
        SpikeBallClient spikeBall = ball.GetComponentInChildren<SpikeBallClient>();
        spikeBall?.Retract();
    }

    public void PlayPlayerSpawnFx(Vector3 position)
    {
        globalFxManager.PlayPlayerSpawnFx(position);
    }

    public void StartGame()
    {
        // Both the client and the general event channels get StartGame.
        DralaLioClientEvent.Trigger(DralaLioEventTypes.StartGame);
        DralaLioEvent.Trigger(DralaLioEventTypes.StartGame);
        
        // Rewired is set to assign joysticks automatically, and only to players marked as playing.
        ReInput.configuration.autoAssignJoysticks = true;
        ReInput.configuration.assignJoysticksToPlayingPlayersOnly = true;
        
        DeactivatePlayerName();

        DralaLioClientEvent.Trigger(DralaLioEventTypes.ShowHUD);
        DralaLioClientEvent.Trigger(DralaLioEventTypes.StartingCountdownBegin);
        DralaLioClientEvent.Trigger(DralaLioEventTypes.FULL_ISLAND_CAMERA);

        // Runs last, once player views exist in PlayersItem.
        crowdManager?.AssignFavourites(PlayersItem);
    }

    private void DeactivatePlayerName()
    {
        for (int i = 0; i < PlayersItem.Count; i++)
        {
            PlayersItem[i].DeactivateName();
        }
    }

    public void SpawnerPlayerSpawn(byte spawnerId, byte playerId)
    {
        if (!Players.TryGetValue(playerId, out PlayerClient player))
        {
            // Unlike most lookups here, a missing player logs a warning.
            Debug.LogWarning("SpawnerPlayerSpawn, player not found");
            return;
        }
        
        spawnerManager.PlayerSpawn(spawnerId, player.PlayerItem);
    }
    
    public void SpawnerBallSpawn(byte spawnerId, PreSpawnBallType preSpawnBallType, byte ownerId)
    {
        // If the owner id is not a known player, the spawner gets the default Color.
        Color ballColor = default;
        if (Players.TryGetValue(ownerId, out PlayerClient player))
        {
            ballColor = player.SetupData.colorPalette.spawnedBallTint;
        }
        
        spawnerManager.BallSpawn(spawnerId, preSpawnBallType, ballColor);
    }
    
    
    // #*#*#*# PLAYER EVENT #*#*#*#

    public void KickShootEvent(Vector3 position)
    {
        globalFxManager.KickShootEffect(position);
    }

    public void InterKickEvent(byte id, Vector3 position)
    {
        // The effect at position plays whether or not the id matches a player.
        if (Players.TryGetValue(id, out PlayerClient player))
        {
            player.PlayerItem.GetPlayerKick().InterKick(position);
        }
        globalFxManager.InterkickEffect(position);
    }
    
    public void PlayerGettingKicked(byte id)
    {
        if (Players.TryGetValue(id, out PlayerClient player))
        {
            player.PlayerItem.Property_GettingKicked.Fire();
        }
    }

    /// <summary>
    /// If the id matches neither a player nor a ball (a ball already released, say),
    /// componentManagerClient stays null and nothing fires. The same holds for the wall collision,
    /// ball collision, invincible impact and stop getting kicked handlers below.
    /// </summary>
    public void ImpactEvent(byte id, bool isPlayer, Vector3 position, float impactAngle)
    {
        // Need to have data variant to support multiple data params (object[]), but how to get them from serialization ?
        TransformStruct transformStruct = new TransformStruct()
        {
            Position = position,
            Rotation = Quaternion.Euler(0, impactAngle, 0)
        };

        ComponentManagerClient componentManagerClient = null;
        // Need to have an interface to get the element quickly from the id
        if (isPlayer && Players.TryGetValue(id, out PlayerClient player))
        {
            componentManagerClient = player.PlayerItem;
        }
        else if (!isPlayer && Balls.TryGetValue(id, out BallItemClient ball))
        {
            componentManagerClient = ball;
        }

        // The rotation passed on is a yaw of impactAngle degrees about the vertical axis.
        componentManagerClient?.Property_Impact.Fire(transformStruct);
    }
    
    public void WallCollisionEvent(byte id, bool isPlayer, float force)
    {
        ComponentManagerClient componentManagerClient = null;
        // isPlayer picks the dictionary: a player id is never tried among balls, even when no such
        // player exists.
        if (isPlayer && Players.TryGetValue(id, out PlayerClient player))
        {
            componentManagerClient = player.PlayerItem;
        }
        else if (!isPlayer && Balls.TryGetValue(id, out BallItemClient ball))
        {
            componentManagerClient = ball;
        }

        componentManagerClient?.Property_WallCollision.Fire(force);
    }
    
    public void BallCollisionEvent(byte id, bool isPlayer, float force)
    {
        ComponentManagerClient componentManagerClient = null;
        if (isPlayer && Players.TryGetValue(id, out PlayerClient player))
        {
            componentManagerClient = player.PlayerItem;
        }
        else if (!isPlayer && Balls.TryGetValue(id, out BallItemClient ball))
        {
            componentManagerClient = ball;
        }

        componentManagerClient?.Property_BallCollision.Fire(force);
    }
    
    public void InvincibleImpact(byte id, bool isPlayer)
    {
        ComponentManagerClient componentManagerClient = null;
        if (isPlayer && Players.TryGetValue(id, out PlayerClient player))
        {
            componentManagerClient = player.PlayerItem;
        }
        else if (!isPlayer && Balls.TryGetValue(id, out BallItemClient ball))
        {
            componentManagerClient = ball;
        }

        componentManagerClient?.Property_InvincibleImpact.Fire();
    }

    public void TakeImpactEvent(byte id)
    {
        // Only players can take an impact; balls are not looked up.
        if (Players.TryGetValue(id, out PlayerClient player))
        {
            player.PlayerItem.Property_TakeImpact.Fire();
        }
    }

    public void StopGettingKickedEvent(byte id, bool isPlayer)
    {
        ComponentManagerClient componentManagerClient = null;
        if (isPlayer && Players.TryGetValue(id, out PlayerClient player))
        {
            componentManagerClient = player.PlayerItem;
        }
        else if (!isPlayer && Balls.TryGetValue(id, out BallItemClient ball))
        {
            componentManagerClient = ball;
        }

        if (componentManagerClient != null)
        {
            componentManagerClient.Property_StopKicked.Fire();
        }
    }

    public void DralaLioEvent_PlayerDie(byte diedId, byte killerId)
    {
        // An unknown killer leaves killer null, so the eliminated event gets a null killer view;
        // an unknown victim raises no event.
        Players.TryGetValue(killerId, out PlayerClient killer);
        if (Players.TryGetValue(diedId, out PlayerClient playerDied))
        {
            DralaLioClientEvent.Trigger(DralaLioEventTypes.OnPlayerEliminated, playerDied.PlayerItem,
                killer != null ? killer.PlayerItem : null);
        }
    }

    public void ValidateTutoRoll(byte id)
    {
        // Only the id is forwarded; listeners resolve it themselves.
        DralaLioClientEvent.Trigger(DralaLioEventTypes.TutoRollValidated, id);
    }

    public void ValidateTutoKick(byte id)
    {
        DralaLioClientEvent.Trigger(DralaLioEventTypes.TutoKickValidated, id);
    }

    public void DralaLioEvent_ScoreCalculated()
    {
        DralaLioClientEvent.Trigger(DralaLioEventTypes.ScoreCalculated);
    }

    public void DralaLioEvent_PlayerEndGameDisable()
    {
        DralaLioClientEvent.Trigger(DralaLioEventTypes.PlayerEndGameState_Disable);
    }

    public void DralaLioEvent_LeadingPlayer(byte leaderId)
    {
        if (Players.TryGetValue(leaderId, out PlayerClient player))
        {
            DralaLioClientEvent.Trigger(DralaLioEventTypes.PlayerEndGameState_StartLead, player.PlayerItem);
        }
    }

    public void DralaLioEvent_PlayerStun(byte stunPlayerId)
    {
        DralaLioClientEvent.Trigger(DralaLioEventTypes.PlayerStun, stunPlayerId);
    }

    public void DralaLioEvent_ResetRound()
    {
        DralaLioClientEvent.Trigger(DralaLioEventTypes.RoundReset);
    }

    public void DralaLioEvent_ShowWinnerScreen(byte[] leadingPlayersIds)
    {
        List<PlayerClient> leadingPlayers = new List<PlayerClient>();
        // Unknown ids are dropped, and the event still fires even if the list ends up empty.
        foreach (byte playerId in leadingPlayersIds)
        {
            if (Players.TryGetValue(playerId, out PlayerClient player))
            {
                leadingPlayers.Add(player);
            }
        }

        DralaLioClientEvent.Trigger(DralaLioEventTypes.WinnersScreenShown, leadingPlayers);
    }

    public void DralaLioEvent_AddScore(byte id, int score)
    {
        // Both the score event and the goal sound need a known player.
        if (Players.TryGetValue(id, out PlayerClient player))
        {
            DralaLioClientEvent.Trigger(DralaLioEventTypes.PlayerScored, player.PlayerItem, score);
            player.PlayerItem.PlayerSoundManager.PlayGoalSound();
        }
    }

    public void DralaLioEvent_DisplayAddScore(byte id, int scoreAdded)
    {
        if (Players.TryGetValue(id, out PlayerClient player))
        {
            player.PlayerItem.PlayerModifierCanvas.AddScore(scoreAdded);
        }
    }
    
    public void DralaLioModifierEvent_AddModifier(ModifierDataType type, byte id)
    {
        // Modifier types missing from the inventory raise nothing.
        if (ModifierDataInventory.Instance.ModifiersPerType.TryGetValue(type, out ModifierData data))
        {
            DralaLioModifierEvent.TriggerModifier(DralaLioModifierEventTypes.ModifierAdded, data, id);
        }
    }

    public void DralaLioModifierEvent_RemoveModifier(ModifierDataType type, byte id)
    {
        if (ModifierDataInventory.Instance.ModifiersPerType.TryGetValue(type, out ModifierData data))
        {
            DralaLioModifierEvent.TriggerModifier(DralaLioModifierEventTypes.ModifierRemoved, data, id);
        }
    }

    // Led Panel
    public void LedPanelImpact(byte id, Vector3 contactPoint)
    {
        LedPanelManager.Instance.Impact(id, contactPoint);
    }

    public void ActionEventData(byte id, EventDataType eventDataType)
    {
        if (Players.TryGetValue(id, out PlayerClient player))
        {
            // The event type is shown on the player's modifier canvas; unknown ids are ignored.
            player.PlayerItem.PlayerModifierCanvas.Add(eventDataType);
        }
    }

    public void PlayerActionType(byte id, PlayerActionType actionType)
    {
        // Only the action type reaches the crowd manager, which must be assigned here.
        crowdManager.ProcessAction(actionType);
    }
    public void UpdateScore(Dictionary<byte, int> scores, UpdateScoreEventType updateScoreEventType)
    {
        scorePanelManager.UpdateScore(scores, updateScoreEventType);
        // Only end-of-round updates store the scores, set the podium order and pick the close-up
        // camera.
        if (updateScoreEventType == UpdateScoreEventType.EndRound)
        {
            globalScores = scores;
            // The podium places the players by these totals, first place first.
            MatchInfoHolder.Instance.FinalOrder = scores.OrderByDescending(s => s.Value).Select(s => s.Key).ToArray();
            // With scores {0: 3, 1: 5, 2: 5} there is a tie, so no close-up is shown this round.
            PlayerItemClient bestPlayer = GetPlayerWithMaxScores();
            if (bestPlayer != null)
                DralaLioClientEvent.Trigger(DralaLioEventTypes.PLAYER_CLOSE_UP_CAMERA, bestPlayer);
            else
                DralaLioClientEvent.Trigger(DralaLioEventTypes.NO_CLOSE_UP_CURRENT_ROUND);
        }
    }
    public void ShowVoteEvent(int[] modesIds)
    {
        scorePanelManager.ShowVote(modesIds);
    }

    public void UpdateVote(Dictionary<int, List<byte>> votesByMode)
    {
        scorePanelManager.UpdateVoteState(votesByMode);
    }
    public void NextModeVote(int modeId, string sceneName, List<PlayerMatchInfo> playersInfos, byte winningVote)
    {
        // modeId indexes the inventory's mode list directly.
        MultiplayerModeData mode = GameModeInventory.Instance.MultiplayerModes[modeId];
        GameType.Instance.SetMutliplayerGameModeData(mode);
        
        // Load the scene for the selected mode
        // This is problematic if the scene is loaded to scenemanager(auto load of addressable)
        // we should load scene with a dedicated scenemanager, and clean our addressable at end of the vote
        if (ClientGSHolder.Instance.clientGS == null || ClientGSHolder.Instance.server != null)
        {
            // Offline or hosting with a server present, the next level loads additively; a pure
            // online client gets Element, which Initialize handles by destroying its root when
            // GetMatchInfo returns that mode.
            MatchInfoHolder.Instance.SetMatchInfo(sceneName, LoadingSceneMode.Additive, playersInfos, modeId);
        }
        else
        {
            MatchInfoHolder.Instance.SetMatchInfo(sceneName, LoadingSceneMode.Element, playersInfos, modeId);
        }

        // Indicator on panel 
        scorePanelManager.VoteEnded(modeId, winningVote);
    }

    public PlayerItemClient GetPlayerWithMaxScores()
    {
        int max = -1;
        byte id = 0;
        bool tie = false;
        // Scores start from -1, so any score of 0 or more is taken.
        foreach (byte playerId in globalScores.Keys)
        {
            // A tie is noted only against the current maximum and cleared by any higher score, so
            // the result does not depend on key order: {0: 5, 1: 5, 2: 7} gives player 2, {0: 2,
            // 1: 5, 2: 5} gives a tie.
            if (globalScores[playerId] == max)
                tie = true;
            if (globalScores[playerId] > max)
            {
                max = globalScores[playerId];
                id = playerId;
                tie = false;
            }
        }

        if (tie) return null;
        // The winning player id indexes PlayersItem, so ids must match view positions; an empty
        // globalScores leaves id 0 and returns PlayersItem[0].
        return PlayersItem[id];
    }

    public void GameVoteEnded()
    {
        // This part is for audio 

        MultiplayerModeData gameModeData = GameType.Instance.gameModeData;
        // The FMOD map parameter is set from the mode's enum value.
        RuntimeManager.StudioSystem.setParameterByName("Game Mode (map)", (int)gameModeData.multiplayerGameMode);

        // For snake audio need specific fmod param
        if (gameModeData.multiplayerGameMode == MultiplayerGameMode.Special_Snake)
        {
            RuntimeManager.StudioSystem.setParameterByName("Game State", 2);

            List<PlayerMatchInfo> infos = MatchInfoHolder.Instance.GetMatchInfo().PlayersInfos; // Get old info
            int realPlayerCount = infos.Count;
            // Replacement bots are subtracted: four entries with one bot report three players
            // left.
            for (int i = 0; i < infos.Count; i++)
            {
                if (infos[i].isReplacementBot == true)
                    realPlayerCount -= 1;
            }
            RuntimeManager.StudioSystem.setParameterByName("Players Left", realPlayerCount);
        }
        
        // Load scene if host
        // Not on Online client or on server
        // Need to make AddressableSceneManager.Instance.LoadAddressableLevel async, so client can wait until load ended, if client is not on the scene changer
        if (ClientGSHolder.Instance.clientGS == null || ClientGSHolder.Instance.server != null)
        {
            // The scene path is built from startMatchInfo, captured when this level initialized.
            AddressableSceneManager.Instance.LoadAddressableLevel("Assets/Scenes/Finished/Multiplayer/" + startMatchInfo.SceneName + ".unity", true);
        }
    }

    public void PlayerModifierCanvas_ModifierMessage(byte id, ModifierDataType type, bool gain)
    {
        if (Players.TryGetValue(id, out PlayerClient player))
        {
            // Both the player and the modifier type must be found before the message shows.
            if (ModifierDataInventory.Instance.ModifiersPerType.TryGetValue(type, out ModifierData modifierData))
            {
                player.PlayerItem.PlayerModifierCanvas.Add(modifierData, gain);
            }
        }
    }

    public void ButtonControllerState(byte id, bool pressed)
    {
        // The scene is searched on every call and the first ButtonControllerClient found is
        // updated.
        ButtonControllerClient controller = FindObjectOfType<ButtonControllerClient>();
        controller.UpdateState(pressed);
    }
    
    public void TrapDoor_UpdateState(byte id, bool closed)
    {
        // Same scene search, returning the first TrapDoorClient found.
        TrapDoorClient trapDoorClient = FindObjectOfType<TrapDoorClient>();
        trapDoorClient.OnCloseChanged(closed);
    }

    public void Hole_AnimateFall(byte Id, bool cameraEvent, bool soundEvent)
    {
        if (!Holes.TryGetValue(Id, out HoleClient hole))
        {
            Debug.LogWarning("Hole not found, Id : " + Id);
            return;
        }
        
        // The flags choose whether the fall also triggers camera and sound effects.
        hole.AnimateFall(cameraEvent, soundEvent);
    }

    public void Hole_GoalHighlight(byte id, bool show)
    {
        if (!Holes.TryGetValue(id, out HoleClient hole))
        {
            Debug.LogWarning("Hole not found, Id : " + id);
            return;
        }     
        hole.GoalHighlight(show);
    }
    
    
    public void Hole_BlockHole(byte id, bool show)
    {
        if (!Holes.TryGetValue(id, out HoleClient hole))
        {
            Debug.LogWarning("Hole not found, Id : " + id);
            return;
        }     
        hole.BlockHole(show);
    }
    
    public void Hole_ShowFlag(byte id, bool show)
    {
        if (!Holes.TryGetValue(id, out HoleClient hole))
        {
            Debug.LogWarning("Hole not found, Id : " + id);
            return;
        }     
        hole.ShowFlag(show);
    }

    public void Hole_BlinkHole(byte id, byte blinkCount)
    {
        if (!Holes.TryGetValue(id, out HoleClient hole))
        {
            Debug.LogWarning("Hole not found, Id : " + id);
            return;
        }     
        // blinkCount is passed as received.
        hole.BlinkHole(blinkCount);
    }

    public void TimerExploseBall_Start(byte id)
    {
        if (!Balls.TryGetValue(id, out BallItemClient ball))
        {
            Debug.LogWarning("Ball not found, Id : " + id);
            return;
        }

        // The ball must carry the timer component directly, not on a child.
        ball.GetComponent<TimerExploseBallClient>().StartTimer();
    }

    public void TimerExploseBall_Blink(byte id)
    {
        if (!Balls.TryGetValue(id, out BallItemClient ball))
        {
            // Try if his player with s ball not a cat is lucky
            if (Players.TryGetValue(id, out PlayerClient player))
            {
                player.PlayerItem.GetComponent<TimerExploseBallClient>().Blink();
                return;
            }
            
            Debug.LogWarning("Ball not found, Id : " + id);
            return;
        }

        ball.GetComponent<TimerExploseBallClient>().Blink();

    }

    public void TimerExploseBall_Explosion(byte id, Vector3 position)
    {
        // The explosion effect plays before the lookup, so it shows even when the ball is already
        // gone.
        globalFxManager.TimerExploseBall_Explosion(position);
        
        if (!Balls.TryGetValue(id, out BallItemClient ball))
        {
            Debug.LogWarning("Ball not found, Id : " + id);
            return;
        }
        
        ball.GetComponent<TimerExploseBallClient>().Explosion();
    }
    
    public void Tile_StartFalling(byte Id)
    {
        // Tile ids go to the floor manager unchecked.
        FloorManagerClient.Instance.TileStartFalling(Id);
    }
    
    public void Tile_Fell(byte Id)
    {
        FloorManagerClient.Instance.TileFall(Id);
    }
    
    public void Sumo_PlayPlayerFallFx(Vector3 position)
    {
        globalFxManager.Sumo_PlayPlayerFallFx(position);
    }

    public void HotPotato_StartNewStrikeTimer(float delay)
    {
        // Every HotPotato handler returns quietly when the current special rules have no HotPotato
        // client data.
        if (!SpecialRulesManager.TryGetDataFromType(typeof(HotPotatoSpecialRules_Client),
                out SpecialRulesData_Client specialRulesData))
        {
            return;
        }

        ((HotPotatoSpecialRules_Client) specialRulesData).StartNewStrikeTimer(delay);
    }
    
    public void HotPotato_StrikeAndDelayDeath(byte id)
    {
        if (!SpecialRulesManager.TryGetDataFromType(typeof(HotPotatoSpecialRules_Client),
                out SpecialRulesData_Client specialRulesData))
        {
            return;
        }
        
        if (!Players.TryGetValue(id, out PlayerClient player))
        {
            return;
        }
        
        // For audio 
        int numberOfAlivePlayer = 0;
        // Players still alive are counted, including the one striking now; four alive therefore
        // report three.
        foreach (var p in Players.Values)
        {
            if (p.IsAlive == true)
                numberOfAlivePlayer += 1;
        }
        numberOfAlivePlayer -= 1; // the new one who strikes is dead
        RuntimeManager.StudioSystem.setParameterByName("Players Left", numberOfAlivePlayer);

        ((HotPotatoSpecialRules_Client) specialRulesData).StrikeAndDelayDeath(player.PlayerItem);
    }

    public void HotPotato_HandleToClosestPlayer(Vector3 position, byte id)
    {
        if (!SpecialRulesManager.TryGetDataFromType(typeof(HotPotatoSpecialRules_Client),
                out SpecialRulesData_Client specialRulesData))
        {
            return;
        }
        
        if (!Players.TryGetValue(id, out PlayerClient player))
        {
            return;
        }

        ((HotPotatoSpecialRules_Client) specialRulesData).HandleToClosestPlayer(position, player.PlayerItem.transform);
    }

    public void HotPotato_AddModifier(byte id)
    {
        if (!SpecialRulesManager.TryGetDataFromType(typeof(HotPotatoSpecialRules_Client),
                out SpecialRulesData_Client specialRulesData))
        {
            return;
        }
        
        if (!Players.TryGetValue(id, out PlayerClient player))
        {
            return;
        }

        ((HotPotatoSpecialRules_Client) specialRulesData).AddModifier(player.PlayerItem);
    }

    public void HotPotato_RemoveModifier(byte id)
    {
        if (!SpecialRulesManager.TryGetDataFromType(typeof(HotPotatoSpecialRules_Client),
                out SpecialRulesData_Client specialRulesData))
        {
            return;
        }
        
        if (!Players.TryGetValue(id, out PlayerClient player))
        {
            return;
        }
        
        ((HotPotatoSpecialRules_Client) specialRulesData).RemoveModifier(player.PlayerItem);
        // Removing the hot potato modifier also raises the general RocketSnail removal event for
        // the same id.
        DralaLioModifierEvent_RemoveModifier(ModifierDataType.RocketSnail, id);

    }
    
    public void HotPotato_ShowGhost(byte id)
    {
        if (!SpecialRulesManager.TryGetDataFromType(typeof(HotPotatoSpecialRules_Client),
                out SpecialRulesData_Client specialRulesData))
        {
            return;
        }
        
        if (!Players.TryGetValue(id, out PlayerClient player))
        {
            return;
        }

        ((HotPotatoSpecialRules_Client) specialRulesData).ShowGhost(player);
    }

    public void LedPanel_ExtraTime()
    {
        LedScreenManager.Instance.PlayExtraTime();
    }

    public void LedPanel_GoldenGoal()
    {
        LedScreenManager.Instance.PlayGoldenGoal();
        // Golden goal plays on the LED screen and also raises the attack event.
        DralaLioClientEvent.Trigger(DralaLioEventTypes.AttackGoldenGoal);
    }

    public void LedPanel_RainbowBall()
    {
        LedScreenManager.Instance.PlayRainbowBall();
    }

    public void StartTutoFight()
    {
        DralaLioClientEvent.Trigger(DralaLioEventTypes.TutoFightStart);
        // The tutorial event fires before the tutorial canvas switches to fighting.
        CanvasTutorial.Instance.StartFighting();
    }

    public void HotPotato_HideGhost()
    {
        if (!SpecialRulesManager.TryGetDataFromType(typeof(HotPotatoSpecialRules_Client),
                out SpecialRulesData_Client specialRulesData))
        {
            return;
        }
        
        ((HotPotatoSpecialRules_Client) specialRulesData).HideGhost();
    }
    
    
    public void Idol_Droped(byte id)
    {
        DralaLioClientEvent.Trigger(DralaLioEventTypes.OnIdolDroped, id);
    }
    
    public void Idol_Picked_Up(byte id)
    {
        DralaLioClientEvent.Trigger(DralaLioEventTypes.OnIdolPickedUp, id);
    }

    /// <summary>
    /// Each GameState value has its own branch; states not listed do nothing.
    /// </summary>
    void OnStateChange(GameState gameState)
    {
        switch (gameState)
        {
            case GameState.InitLevel:
                MultiplayerModeData gameModeData = GameType.Instance.gameModeData;

                // For the snake mode, the audio parameter counts match players minus replacement
                // bots.
                if (gameModeData.multiplayerGameMode == MultiplayerGameMode.Special_Snake)
                {
                    Debug.LogError("STOP EVERYTHING");
                    List<PlayerMatchInfo> infos = MatchInfoHolder.Instance.GetMatchInfo().PlayersInfos; // Get old info
                    int realPlayerCount = infos.Count;
                    for (int i = 0; i < infos.Count; i++)
                    {
                        if (infos[i].isReplacementBot == true)
                            realPlayerCount -= 1;
                    }
                    RuntimeManager.StudioSystem.setParameterByName("Players Left", realPlayerCount);
                }

                // The map parameter is written only when the mode was not picked at random.
                if (!GameType.Instance.isRandom)
                {
                    RuntimeManager.StudioSystem.setParameterByName("Game Mode (map)", 0);
                    RuntimeManager.StudioSystem.setParameterByName("Game Mode (map)", (int)gameModeData.multiplayerGameMode);
                }
                break;
            case GameState.SpawnClientPlayers:

                // Views must exist before UI setup and camera events, since TriggerCameraEvents
                // targets PlayersItem[0].
                InstantiatePlayableCharacters();

                UIManager.Instance.InitializeUI();
                
                TriggerCameraEvents();
                DralaLioClientEvent.Trigger(DralaLioEventTypes.InitLevel);
                break;
            case GameState.StartGame:
                StartGame();
                break;
            case GameState.ArenaChange:
                // The spawner manager may be unassigned in some levels.
                if (spawnerManager != null)
                    spawnerManager.DisableSpawnAlert();
                break;
            case GameState.MatchOver:
                DralaLioClientEvent.Trigger(DralaLioEventTypes.MatchOver);
                break;
            case GameState.LevelChangeCountdown:
                scorePanelManager.RevealScoreBoard();
                break;
            
            // Both waiting states show the prompt and arm the button check in Update.
            case GameState.WaitingPressToLeaveRound:
            case GameState.WaitingPressToLeaveEndScreen:
                scorePanelManager.ShowPressA();
                waitForPressA = true;
                break;
        }
    }
    /// <summary>
    /// Dropping the sender, listener and interpolator and unsubscribing from State stops further
    /// state handling on this manager.
    /// </summary>
    protected override void Shutdown()
    {
        Listener = null;
        Sender = null;
        Interpolator = null;

        State.RemoveEvent(OnStateChange);
    }

    private void OnEnable()
    {
        // Each enable starts a new load, matching the release in OnDisable.
        LoadAssets();
    }

    /// <summary>
    /// Releases the player prefab from Addressables; OnEnable loads it again. PlayerPrefab must
    /// not be instantiated in between.
    /// </summary>
    private void OnDisable()
    {
        _playerPrefabAssetRef.ReleaseAsset();
    }

    /// <summary>
    /// Chosen in Start, online or offline, and cleared in Shutdown.
    /// </summary>
    public IServiceGameClient Sender { get; private set; }
    public IServiceGameListenerClient Listener { get; private set; }
    /// <summary>
    /// Null when offline; Update and InitPlayers use it only when online is true.
    /// </summary>
    private IClientGS clientGS;
    private bool online = false;
}
