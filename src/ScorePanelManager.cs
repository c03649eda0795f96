/*
 * Drives the scoreboard shown between rounds. UpdateScore either builds one PlayerScorePanel per
 * player from a load-time table or animates a round's points rank by rank, then moves the crown to
 * the sole overall leader and, on the main instance, asks the server for the next round. Ranks
 * come from GetRanksFromScore, which sorts scores descending and groups ties. Panels come from a
 * prefab loaded through Addressables in OnEnable, and a ScoreCalculated event shows the board.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using BrunoMikoski.AnimationSequencer;
using MoreMountains.Tools;
using DralaLio;
using DralaLio.UI;
using TMPro;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.Events;
using UnityEngine.ResourceManagement.AsyncOperations;
using UnityEngine.UI;

/// <summary>
/// A second instance flagged isLedScreenScorePanelManager mirrors the main one: the main instance
/// replays its score, vote, press-A and reveal calls on that copy before acting itself, and the
/// copy never forwards further.
/// </summary>
public class ScorePanelManager : SingletonMB<ScorePanelManager>, MMEventListener<DralaLioClientEvent>
{
    public bool isLedScreenScorePanelManager = false;
    /// <summary>
    /// Filled by the flagged instance's Awake; while it stays null the main instance forwards
    /// nothing.
    /// </summary>
    public static ScorePanelManager LedScreenScorePanelManager;
    
    public ScorePanelHolder scorePanelHolder;
    public GameObject holder;
    public GameModeVoteManager gameModeVoteManager;
    public GameObject scorePanelPressA;

    [SerializeField] AssetReferenceGameObject _playerScorePanelAssetRef;
    public GameObject playerScorePanelPrefab;
    
    public VerticalLayoutGroup PanelGroup;
    
    public float delayBetweenPoint;
    public float delayBetweenPlayers;
    public float delayBeforeVote;

    /// <summary>
    /// Keyed by player id and replaced with a new dictionary on every SteamLoad.
    /// </summary>
    private Dictionary<byte, PlayerScorePanel> playerScorePanels;
    
    /// <summary>
    /// Panel currently wearing the crown, or null when the lead is tied.
    /// </summary>
    private PlayerScorePanel panelWithCrown;
    private LevelManagerClient levelManager;
    /// <summary>
    /// Set only on SteamLoad, to the caller's dictionary object itself rather than a copy; the
    /// crown checks read it.
    /// </summary>
    private Dictionary<byte, int> globalScore;
    /// <summary>
    /// Latest table from UpdateScore for any event type; round ranking, panel spawning and
    /// GetFirstRankId read it.
    /// </summary>
    private Dictionary<byte, int> scores;
    
    public AnimationSequencerController onRevealSequencer;
    public AnimationSequencerController onShowPressASequencer;
    
    /// <summary>
    /// The LED copy only stores itself in the static field and runs Initialize; base.Awake runs
    /// only for the main manager.
    /// </summary>
    protected override void Awake()
    {
        if (isLedScreenScorePanelManager)
        {
            LedScreenScorePanelManager = this;
            Initialize();
        }
        else
        {
            base.Awake();
        }
    }
    
    public void Init(LevelManagerClient levelManager)
    {
        this.levelManager = levelManager;
    }
    
    public void UpdateScore(Dictionary<byte, int> scores, UpdateScoreEventType updateScoreEventType)
    {
        // Only the main instance forwards, so the LED copy's own calls never recurse back.
        if (!isLedScreenScorePanelManager && LedScreenScorePanelManager != null)
        {
            LedScreenScorePanelManager.UpdateScore(scores, updateScoreEventType);
        }
        
        this.scores = scores;
        
        switch (updateScoreEventType)
        {
            case UpdateScoreEventType.SteamLoad:
                // On load the overall and current tables are the same object, so the spawned
                // panels show the loaded totals.
                globalScore = scores;
                SpawnPlayerScorePanel();
                break;
            case UpdateScoreEventType.RoundCalcul:
                StartCoroutine(AddScoresForRound());
                break;
        }
    }
    
    private IEnumerator AddScoresForRound()
    {
        var playersByRank = GetRanksFromScore(scores);
        
        int iteration = 1;
        
        int points = 0;
        
        foreach (int rank in playersByRank.Keys) 
        {
            for (int i = 0; i < playersByRank[rank].Count; i++)
            {
                var player = playersByRank[rank][i];
                points = scores[player];
                // All but the last player of a tied group are started without waiting and the last
                // one is awaited, so a tied group animates together and the next rank starts only
                // after it finishes.
                if (i == playersByRank[rank].Count - 1)
                {
                    yield return StartCoroutine(AddPointsScorePanel(points, rank, player, iteration));
                    yield return StartCoroutine(scorePanelHolder.Reorder(player,  playersByRank));
                }
                else
                {
                    StartCoroutine(AddPointsScorePanel(points, rank, player, iteration));
                    StartCoroutine(scorePanelHolder.Reorder(player, playersByRank));
                }
            }
            // Tied players share one score, so points holds that group's score; e.g. starting at
            // 1, a group scoring 3 hands the next rank an iteration of 4.
            iteration += points;
        }
        
        // The crown follows the overall globalScore table, not this round's scores.
        PlayerScorePanel panel = GetPanelWithMaxScore(globalScore);
        
        // When a different single leader appears, the previous holder loses the crown before the
        // new one gains it, each with its event.
        if (panel != null && panel != panelWithCrown)
        {
            if (panelWithCrown != null)
            {
                panelWithCrown.MyPlayerToken.LoseCrown();
                DralaLioClientEvent.Trigger(DralaLioEventTypes.LoseCrown, panelWithCrown.playerId);
            }
            
            panel.MyPlayerToken.GainCrown();
            DralaLioClientEvent.Trigger(DralaLioEventTypes.GainCrown, panel.playerId);
        }
        else if (panel == null && panelWithCrown != null)
        {
            panelWithCrown.MyPlayerToken.LoseCrown();
            DralaLioClientEvent.Trigger(DralaLioEventTypes.LoseCrown, panelWithCrown.playerId);
        }
        panelWithCrown = panel;
        
        yield return new WaitForSeconds(delayBetweenPoint);

        // Only the main instance advances the room, so the LED copy's coroutine doesn't send a
        // second request.
        if (SingletonMB<ClientGSHolder>.Instance.server != null && !isLedScreenScorePanelManager)
        {
            SingletonMB<ClientGSHolder>.Instance.server.SetRoomState_NextRound();
        }
    }
    
    public void ShowPressA()
    {
        if (!isLedScreenScorePanelManager && LedScreenScorePanelManager != null)
        {
            LedScreenScorePanelManager.ShowPressA();
        }
        
        scorePanelPressA.SetActive(true);
        scorePanelPressA.transform.localScale = Vector3.zero;
        
        onShowPressASequencer.Play();
    }
    
    public void ShowVote(int[] modesIds)
    {
        if (!isLedScreenScorePanelManager && LedScreenScorePanelManager != null)
        {
            LedScreenScorePanelManager.ShowVote(modesIds);
        }

        // On the LED copy the vote view takes the place of the panel column; the main screen keeps
        // both.
        if (isLedScreenScorePanelManager)
        {
            PanelGroup.gameObject.SetActive(false);
        }
        gameModeVoteManager.gameObject.SetActive(true);
        gameModeVoteManager.Initialize(modesIds);
    }
    
    public void UpdateVoteState(Dictionary<int, List<byte>> votesByMode)
    {
        if (!isLedScreenScorePanelManager && LedScreenScorePanelManager != null)
        {
            LedScreenScorePanelManager.UpdateVoteState(votesByMode);
        }
        gameModeVoteManager.UpdateVoteState(votesByMode);
    }
    
    public void VoteEnded(int modeId, byte winningVote)
    {
        if (!isLedScreenScorePanelManager && LedScreenScorePanelManager != null)
        {
            LedScreenScorePanelManager.VoteEnded(modeId, winningVote);
        }
        gameModeVoteManager.VoteEnded(modeId, winningVote);
    }
    
    private IEnumerator AddPointsScorePanel(int points, int rank, byte playerId, int iteration)
    {
        // Ids without a panel are skipped and the coroutine ends at once.
        if (playerScorePanels.TryGetValue(playerId, out var panel))
        {
            yield return StartCoroutine(panel.AddPoints(points, rank, iteration));
        }
    }

    public void RevealScoreBoard()
    {
        if (!isLedScreenScorePanelManager && LedScreenScorePanelManager != null)
        {
            LedScreenScorePanelManager.RevealScoreBoard();
        }
        
        List<PlayerScorePanel> panels = playerScorePanels.Values.ToList();
        for (int i = 0; i < panels.Count; i++)
        {
            // Reveals are staggered by 0.25 seconds per panel in dictionary order: the fourth
            // panel starts after 0.75 seconds.
            StartCoroutine(panels[i].RevealBoard(i * 0.25f));   
        }

        if (panelWithCrown)
        {
            panelWithCrown.SetCrown();
        }
    }
    
    /// <summary>
    /// Not forwarded to the LED copy; each enabled manager gets the ScoreCalculated event itself
    /// through OnMMEvent.
    /// </summary>
    public void ShowScoreBoard()
    {
        holder.SetActive(true);
        holder.transform.localScale = Vector3.zero;
        
        onRevealSequencer.Play();

        foreach (var panel in playerScorePanels.Values)
        {
            panel.StartCoroutine(panel.UpdateTokenAfterFrame());
        }
        
        if (panelWithCrown != null)
        {
            panelWithCrown.SetCrown();
        }
    }
    
    public void SpawnPlayerScorePanel()
    {
        ScorePanelHolder parentPanel = PanelGroup.GetComponent<ScorePanelHolder>();
        List<Vector3> positions = parentPanel.GeneratePos(scores.Count);
        int index = 0;
        playerScorePanels = new Dictionary<byte, PlayerScorePanel>();
        
        PlayerScorePanel panel;
        foreach (KeyValuePair<byte, int> pair in scores)
        {
            // Needs playerScorePanelPrefab, which OnAddressableLoaded assigns once the addressable
            // load succeeds; a call before that uses whatever prefab is already assigned.
            panel = Instantiate(playerScorePanelPrefab, PanelGroup.gameObject.transform).GetComponent<PlayerScorePanel>();
            panel.transform.localPosition = positions[index];

            parentPanel.playerPanel.Add(panel);
            panel.panelIndex = index;
            index++;
            panel.SetupScoreBoard(SingletonMB<GameType>.Instance.originalGameModeData.maxScore, -1);
            panel.playerId = pair.Key;
            panel.SetScore(pair.Value);
            playerScorePanels.Add(panel.playerId, panel);
            parentPanel.Sort();
        }
        
        // Reads globalScore, which SteamLoad assigned just before this call; a tie leaves no panel
        // crowned.
        panel = GetPanelWithMaxScore();
        if (panel != null)
        {
            panel.SetCrown();
            panelWithCrown = panel;
        }
    }
    
    /// <summary>
    /// Finds the single highest entry in the globalScore field and returns its panel, or null when
    /// two or more players share the top score.
    /// </summary>
    public PlayerScorePanel GetPanelWithMaxScore(Dictionary<byte, int> baseScore = null)
    {
        int maxScore = -1;
        byte bestId = 0;
        bool potentialDraw = false;
        
        foreach (var playerId in globalScore.Keys)
        {
            // An equal score marks a possible tie and a later strictly higher score clears it: for
            // 7, 7, 9 the result is the third player's panel, for 5, 7, 7 it is null.
            if (globalScore[playerId] == maxScore)
            {
                potentialDraw = true;
            }
            
            if (globalScore[playerId] > maxScore)
            {
                maxScore = globalScore[playerId];
                bestId = playerId;
                potentialDraw = false;
            }
        }

        if (potentialDraw)
        {
            return null;
        }
        
        // Needs a panel for the leading id, so panels must have been spawned from the same table.
        return playerScorePanels[bestId];
    }

    public bool GetFirstRankId(out byte id)
    {
        var playersByRank = GetRanksFromScore(scores);
        // Succeeds only when exactly one player holds rank 1; with no players or a tie it reports
        // 255.
        if (!playersByRank.TryGetValue(1, out var playersByCurrentRank) || playersByCurrentRank.Count > 1)
        {
            id = 255;
            return false;
        }
        
        id = playersByCurrentRank[0];
        return true;
    }

    public static Dictionary<int, List<byte>> GetRanksFromScore(Dictionary<byte, int> scoredThisRound)
    {
        Dictionary <int, List<byte>> playersByRank = new ();
        var idList = new List<byte>(scoredThisRound.Keys);
        // Negating the comparison sorts ids by score, highest first.
        idList.Sort((x, y) => - scoredThisRound[x].CompareTo(scoredThisRound[y]));
        int currentRank = 0;
        int currentMax = int.MaxValue;
        int eqCount = 0;
        
        // In individual mode ties are ranked densely, so 10, 10, 8 gives ranks 1, 1, 2; otherwise
        // each extra tied player pushes the next rank back, giving 1, 1, 3.
        var individualMode = SingletonMB<GameType>.Instance.gameModeData.CompareMultiplayerType(MultiplayerType.Individuals);
        
        foreach (var id in idList)
        {
            if (scoredThisRound[id] == currentMax)
            {
                playersByRank[currentRank].Add(id);
                if (!individualMode)
                {
                    eqCount++;
                }
                continue;
            }

            // Next rank
            currentRank++;
            // Skip some ranks if last ranks were eq
            currentRank += eqCount;
            eqCount = 0;
            currentMax = scoredThisRound[id];
            playersByRank.Add(currentRank, new List<byte> { id });
        }

        return playersByRank;
    }
    
    public void OnMMEvent(DralaLioClientEvent dralaLioEvent)
    {
        if (dralaLioEvent.EventType == DralaLioEventTypes.ScoreCalculated)
        {
            ShowScoreBoard();
        }
    }
    
    public void LoadAssets()
    {
        _playerScorePanelAssetRef.LoadAssetAsync().Completed += OnAddressableLoaded;
    }
    
    public void OnAddressableLoaded(AsyncOperationHandle<GameObject> handle)
    {
        // A failed load leaves playerScorePanelPrefab unchanged.
        if (handle.Status == AsyncOperationStatus.Succeeded)
        {
            playerScorePanelPrefab = handle.Result;
        }
    }
    
    /// <summary>
    /// Both instances load the panel prefab while enabled and release it when disabled.
    /// </summary>
    protected virtual void OnEnable()
    {
        LoadAssets();
        this.MMEventStartListening<DralaLioClientEvent>();
    }

    protected virtual void OnDisable()
    {
        // Release matches the load started in OnEnable, so the prefab is loaded again on the next
        // enable.
        _playerScorePanelAssetRef.ReleaseAsset();
        this.MMEventStopListening<DralaLioClientEvent>();
    }
}
