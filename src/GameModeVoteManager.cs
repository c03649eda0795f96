/*
 * Runs a game-mode vote screen. Initialize pairs each offered mode id with an option slot, reveals
 * the slots one at a time, then shows the countdown. UpdateVoteState mirrors incoming vote
 * snapshots by creating or moving one token per player. VoteEnded hides the countdown, and
 * CountVote plays a roulette-style count that lands on the given mode. Initialize must run before
 * UpdateVoteState or VoteEnded, since both index the shared dictionaries by mode and player id.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using FMODUnity;
using JetBrains.Annotations;
using LiteNetLib;
using DralaLio.UI;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.ResourceManagement.AsyncOperations;
using UnityEngine.UI;

public class GameModeVoteManager : MonoBehaviour
{
    public List<GameModeVoteOption> options;
    public List<PlayerVoteToken> votes;

    [SerializeField] AssetReferenceGameObject _playerVoteTokenAssetRef;

    public PlayerVoteToken playerVoteTokenPrefab;

    public float voteDuration = 6f;
    public bool isLedScreen = false;

    public GameObject countdown;
    public Image countDownFill;
    public Color neutralVoteColor = new Color(255, 202, 210, 255);
    
    // if only one vote accross all mode -> x1
    public int voteIterarions;

    public AnimationCurve voteCountingCurve;

    public float minTimeBetweenCount;

    public float maxTimeBetweenCount;

    /// <summary>
    /// Filled by Initialize; keyed by mode id, so only ids passed to Initialize can be looked up
    /// later.
    /// </summary>
    Dictionary<int, GameModeVoteOption> optionPerMode = new Dictionary<int, GameModeVoteOption>();
    /// <summary>
    /// Player ids currently voting for each mode, kept in step with the latest snapshot given to
    /// UpdateVoteState.
    /// </summary>
    Dictionary<int, List<byte>> votePerMode = new Dictionary<int, List<byte>>();
    /// <summary>
    /// One entry per match player, seeded with null and given a token on that player's first vote.
    /// </summary>
    Dictionary<byte, PlayerVoteToken> playersVoteTokens = new Dictionary<byte, PlayerVoteToken>();

    List<MultiplayerModeData> multiplayerModes;

    public EventReference voteSound;
    public EventReference voteValidatedSound;
    public EventReference voteSelectedSound;
    
    public EventReference voteRevealSound;
    
    public void OnEnable()
    {
        LoadAssets();
    }

    /// <summary>
    /// modesIds[i] is paired with options[i], so options needs at least as many entries as
    /// modesIds; each id also indexes the MultiplayerModes list.
    /// </summary>
    public void Initialize(int[] modesIds)
    {
        multiplayerModes = GameModeInventory.Instance.MultiplayerModes;

        for (int i = 0; i < modesIds.Length; i++)
        {
            int modeId = modesIds[i];
            optionPerMode[modeId] = options[i];

            MultiplayerModeData multiplayerMode = multiplayerModes[modeId];

            options[i].Initialize(multiplayerMode, modeId);
            votePerMode[modeId] = new List<byte>();
        }

        foreach (var player in SingletonMB<LevelManagerClient>.Instance.Players)
        {
            // Pre-seeding every player makes Keys.Count equal the player count, which ReceiveVote
            // compares against the vote total.
            playersVoteTokens[player.Key] = null;
        }

        StartCoroutine(RevealGameModeOptions());
    }

    /// <summary>
    /// Hides every option first, then reveals them 0.6 seconds apart; three options take 1.8
    /// seconds before the start event fires and voting begins.
    /// </summary>
    IEnumerator RevealGameModeOptions()
    {
        foreach (GameModeVoteOption option in options)
        {
            option.Hide();
        }

        foreach (GameModeVoteOption option in options)
        {
            option.gameObject.SetActive(true);
            option.Reveal();
            
            SoundPlayer.Instance.PlaySound(voteRevealSound.Guid);
            
            yield return new WaitForSeconds(0.6f);

        }

        DralaLioEvent.Trigger(DralaLioEventTypes.GameVoteStartedReveal);

        RevealCountDown();

        StartCoroutine(ReceiveVote());
    }

    void RevealCountDown()
    {
        countdown.transform.localScale = Vector3.zero;
        countdown.SetActive(true);
        countdown.transform.DOScale(Vector3.one, 0.6f).SetEase(Ease.InOutElastic);
    }

    /// <summary>
    /// Treats votesByMode as the full current state: voters not yet recorded are added, and
    /// recorded voters missing from the snapshot are dropped. Modes absent from the snapshot keep
    /// their lists, and an unknown mode id throws on the dictionary lookup.
    /// </summary>
    public void UpdateVoteState(Dictionary<int, List<byte>> votesByMode)
    {
        foreach (var item in votesByMode)
        {
            List<byte> voteForThisMode = item.Value;
            int modeId = item.Key;

            List<byte> currentVotes = votePerMode[modeId];

            GameModeVoteOption option = optionPerMode[modeId];
            
            for (int i = 0; i < voteForThisMode.Count; i++)
            {
                byte playerVote = voteForThisMode[i];


                // add to vote list, find player vote token and add it to vote holder
                if (!currentVotes.Contains(playerVote))
                {
                    currentVotes.Add(playerVote);

                    // Both a seeded null entry and a player id that was never seeded leave
                    // voteToken null, so a new token is built in either case.
                    playersVoteTokens.TryGetValue(playerVote, out PlayerVoteToken voteToken);

                    if (voteToken == null)
                    {
                        // Needs playerVoteTokenPrefab, which is loaded asynchronously in OnEnable.
                        voteToken =
                            Instantiate(playerVoteTokenPrefab, option.voteHolder.transform);
                        option.ReceiveVoteTween();
                        SoundPlayer.Instance.PlaySound(voteSound.Guid);
                        
                        // A voter missing from Players still gets a token, but it is never
                        // initialized with player data.
                        if (SingletonMB<LevelManagerClient>.Instance.Players.TryGetValue(playerVote,
                                out PlayerClient player))
                        {
                            voteToken.Initialize(player);
                        }

                        playersVoteTokens[playerVote] = voteToken;
                    }
                    else
                    {
                        // Re-parenting pulls the existing token out of the player's previous
                        // option; scale, rotation and position are reset so it sits at the new
                        // holder's origin.
                        voteToken.transform.localScale = Vector3.one;
                        voteToken.transform.localRotation = Quaternion.identity;
                        voteToken.transform.SetParent(option.voteHolder.transform);
                        voteToken.transform.localPosition = Vector3.zero;
                        option.ReceiveVoteTween();
                        
                        SoundPlayer.Instance.PlaySound(voteSound.Guid);
                    }
                }
            }

            // revert
            for (int i = currentVotes.Count - 1; i >= 0; i--)
            {
                byte currentVote = currentVotes[i];

                // The reverse loop lets removals go ahead without skipping entries. Only the id
                // list changes here; the token itself moves when the player's new mode is
                // processed.
                if (!voteForThisMode.Contains(currentVote))
                {
                    currentVotes.Remove(currentVote);
                }
            }
        }
    }

    /// <summary>
    /// Drives the fill from 0 to 1 over voteDuration. Once every player has voted, time runs at
    /// double speed. With 6 seconds and everyone voted at 2 seconds, the remaining 4 take 2. The
    /// coroutine ends when t reaches zero; ending the vote is left to VoteEnded.
    /// </summary>
    IEnumerator ReceiveVote()
    {
        float t = voteDuration;


        float timerMultiplier = 1f;

        while (t > 0)
        {
            countDownFill.fillAmount = 1f - t / voteDuration;
            
            t -= Time.deltaTime * timerMultiplier;
            

            if (GetVoteCount() == playersVoteTokens.Keys.Count)
            {
                timerMultiplier = 2f;
            }

            yield return null;
        }
    }

    /// <summary>
    /// Sums the list lengths, so a player id present in two mode lists counts twice.
    /// </summary>
    int GetVoteCount()
    {
        int voteAmount = 0;

        foreach (var voteList in votePerMode.Values)
        {
            voteAmount += voteList.Count;
        }

        return voteAmount;
    }


    // A token without player data (a vote from an unknown player) takes the neutral colour.
    Color VoteColor(PlayerVoteToken voteToken)
    {
        return voteToken.player != null ? voteToken.player.SetupData.colorPalette.UiHighlight : neutralVoteColor;
    }

    public void VoteEnded(int modeId, byte winningVote)
    {
        countdown.transform.DOPunchScale(Vector3.one * 0.4f, 0.3f);

        countdown.gameObject.SetActive(false);
        
        StartCoroutine(CountVote(modeId, winningVote));
    }

    IEnumerator CountVote(int modeId, byte winningVote)
    {

        // Byte.MaxValue as winningVote marks a vote with no ballots, which switches to cycling
        // through all options.
        bool hasVote = (winningVote != Byte.MaxValue);

        int playerCount = 0;

        bool singleModeVoted = false;
        
        // singleModeVoted ends true only when exactly one mode has votes; a second voted mode resets
        // it and stops the scan.
        foreach (var item in votePerMode)
        {
            List<byte> modeVotes = item.Value;
            if (modeVotes.Count >= 1)
            {
                playerCount += modeVotes.Count;
               
                if (singleModeVoted)
                {
                    singleModeVoted = false;
                    break; // more than one gamemode has a vote
                }

                singleModeVoted = true;
    
            }
        }

        // Number of highlight steps before landing: one voter on one mode gives 1, several voters
        // on a single mode give 4, and anything else uses voteIterarions.
        float iteration = voteIterarions;

        if (playerCount == 1 & singleModeVoted)
        {
            iteration = 1;
        }

        else if (playerCount > 1 && singleModeVoted)
        {
            iteration = 4;
        }
        
        float iterationCount = 1;
        
        bool hasFinished = false;
        
        // if no vote for this game mode
        
        List<Color> playerColors = new List<Color>();
        int colorCount = 0;

        // With no votes, the highlight colours come from the match players' palettes and are
        // cycled by colorCount modulo the list size.
        if (!hasVote)
        {
            for (int i = 0; i < SingletonMB<LevelManagerClient>.Instance.PlayersMatch.Count; i++)
            {
                playerColors.Add(SingletonMB<LevelManagerClient>.Instance.PlayersMatch[i].SetupData.colorPalette.UiHighlight);
            }
        }

        while (!hasFinished)
        {
            if (hasVote)
            {
                // randomize ? not really needed since it's already done when we get the votes
                foreach (var item in votePerMode)
                {
                    GameModeVoteOption option = optionPerMode[item.Key];

                    for (int i = 0; i < item.Value.Count; i++)
                    {
                        byte playerId = item.Value[i];

                        
                        // Step delay samples the curve at progress min(step, iteration)/iteration,
                        // capped at 1. With iteration 4, step 2 samples 0.5; a curve value of 0.5,
                        // min 0.1 and max 0.4 give 0.1 + 0.2 = 0.3 seconds.
                        float time = voteCountingCurve.Evaluate(Mathf.Min(iterationCount, iteration)/iteration);
                        time = minTimeBetweenCount + time * maxTimeBetweenCount;

                        iterationCount += 1;
                    
                        // Landing needs both conditions: enough steps taken and the current vote
                        // belonging to modeId. Otherwise the count keeps cycling, and the outer
                        // while restarts the pass over votePerMode.
                        if (iterationCount > iteration && modeId == item.Key) // end
                        {
                            // The landing player's token is validated, and the option takes that
                            // player's colour.
                            playersVoteTokens[playerId].Validate();
                            option.Select(VoteColor(playersVoteTokens[playerId]));
                            hasFinished = true;
                            SoundPlayer.Instance.PlaySound(voteValidatedSound.Guid);
                            break;

                        }
                    
                        // Each non-final step flashes the current voter's token and tints its
                        // option, then waits the curve-derived delay.
                        playersVoteTokens[playerId].Animate();
                        
                        option.AnimateColor(VoteColor(playersVoteTokens[playerId]));
                        SoundPlayer.Instance.PlaySound(voteSelectedSound.Guid);
                        yield return new WaitForSeconds(time);
                    }
                    if(hasFinished)
                        break;
                }

            }
            else // no vote -> random count
            {
                for (int i = 0; i < options.Count; i++)
                {
                    GameModeVoteOption option = options[i];

                    float time = voteCountingCurve.Evaluate(Mathf.Min(iterationCount, iteration)/iteration);
                        time = minTimeBetweenCount + time * maxTimeBetweenCount;

                    iterationCount += 1;

                    // Same landing rule as with votes, matched against each option's own modeId.
                    if (iterationCount > iteration && modeId == option.modeId) // end
                    {
                        option.Select(playerColors[colorCount % playerColors.Count]);
                        hasFinished = true;
                        SoundPlayer.Instance.PlaySound(voteValidatedSound.Guid);
                        break;
                        
                    }
                    
                    option.AnimateColor(playerColors[colorCount%playerColors.Count]);
                    SoundPlayer.Instance.PlaySound(voteSelectedSound.Guid);
                    colorCount += 1;
                
                    yield return new WaitForSeconds(time);
                    
                    
                }
            }
            
        }

       

        yield return new WaitForSeconds(0.6f);

        // Only the LED-screen instance reports the end of the vote to the level manager, after a
        // 0.6-second pause.
        if (isLedScreen)
        {
            SingletonMB<LevelManagerClient>.Instance.GameVoteEnded();
        }


    }

    public void LoadAssets()
    {
        // Start loading the prefab asynchronously
        _playerVoteTokenAssetRef.LoadAssetAsync().Completed += OnAddressableLoaded;
    }

    public void OnAddressableLoaded(AsyncOperationHandle<GameObject> handle)
    {
        if (handle.Status == AsyncOperationStatus.Succeeded)
        {
            // Only a successful load replaces the prefab; on failure the previous or serialized
            // value stays.
            playerVoteTokenPrefab = handle.Result.GetComponent<PlayerVoteToken>();
        }
    }

    #region UNLOAD

    private void OnDisable()
    {
        // The asset is loaded again on every enable.
        _playerVoteTokenAssetRef.ReleaseAsset();
    }

    #endregion
}
