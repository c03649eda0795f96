/*
 * Fills the arena's spectator areas with randomly tinted spectators from an addressable prefab and
 * keeps them looking at the mean position of the active points of interest. Finishing the asset
 * load leads to SpawnCrowd, which scans the area containers, fills a fraction of the free seats,
 * sets the crowd size parameter and starts the idle crowd loop. Ball spawn and disable events add
 * and remove points of interest in Tennis and Football, and combos or abilities make spectators
 * cheer in batches spread over frames. Disabling releases the asset, stops the loop and
 * unsubscribes both event types.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using FMODUnity;
using MoreMountains.Tools;
using DralaLio.BallComponent;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.ResourceManagement.AsyncOperations;
using Random = UnityEngine.Random;
using RuntimeManager = FMODUnity.RuntimeManager;

public class CrowdManager : SingletonMB<CrowdManager>, MMEventListener<DralaLioClientEvent>, MMEventListener<DralaLioEvent>
{
    [SerializeField] private Spectator prefab;
    [SerializeField] private List<SpectatorArea> areas = new List<SpectatorArea>();
    /// <summary>
    /// Areas that had a free seat at the last scan; an area is dropped once its last seat is taken,
    /// so random picks land only on areas with room.
    /// </summary>
    private List<SpectatorArea> areasWithSpace = new List<SpectatorArea>();
    /// <summary>
    /// Every spectator kept after spawning; cheering and favourite assignment run over this list.
    /// </summary>
    private List<Spectator> spectators = new List<Spectator>();

    /// <summary>
    /// Parents searched, children included, for SpectatorArea components on each scan.
    /// </summary>
    [SerializeField] private List<Transform> areasContainingTransforms = new List<Transform>();
    [SerializeField] private int crowdSize = 10;
    /// <summary>
    /// Fraction of all free seats to fill, rounded down: 40 free seats at 0.85 gives 34 spectators.
    /// </summary>
    [SerializeField] private float crowdFillRate = 0.85f;

    [SerializeField] private AssetReferenceGameObject _crowdPrefabAssetRef;

    [SerializeField] private Transform defaultTarget;
    /// <summary>
    /// Moved every frame to the mean of the active points of interest; each spawned spectator
    /// targets it.
    /// </summary>
    [SerializeField] private Transform AttentionFocus;
    /// <summary>
    /// Null or inactive entries stay in the list but are skipped when averaging.
    /// </summary>
    public List<Transform> pointsOfInterest;

    [FMODUnity.EventRef] 
    public string crowdIdleSoundEvent = "";
    [FMODUnity.EventRef] 
    public string crowdCheerSoundEvent = "";
    [FMODUnity.ParamRef] 
    public string crowdSizeParameter = "";

    private void Update()
    {
        AttentionToMeanOfPositions();
    }

    /// <summary>
    /// Loading is asynchronous and spawning happens in the completion callback; with cheer set, the
    /// crowd also cheers with a duration of 600 once spawned.
    /// </summary>
    public void LoadAssetsAndSpawnCrowd(bool cheer = false)
    {
        if(cheer)
        {
            _crowdPrefabAssetRef.LoadAssetAsync().Completed += OnAddressableLoadedCheer;
        }
        else
        {
            _crowdPrefabAssetRef.LoadAssetAsync().Completed += OnAddressableLoaded;
        }
    }

    /// <summary>
    /// A failed load leaves the prefab unchanged and spawns nothing.
    /// </summary>
    public void OnAddressableLoaded(AsyncOperationHandle<GameObject> handle)
    {
        if (handle.Status == AsyncOperationStatus.Succeeded)
        {
            prefab = handle.Result.GetComponent<Spectator>();
            SpawnCrowd();
        }
    }
    public void OnAddressableLoadedCheer(AsyncOperationHandle<GameObject> handle)
    {
        if (handle.Status == AsyncOperationStatus.Succeeded)
        {
            prefab = handle.Result.GetComponent<Spectator>();
            SpawnCrowd();
            Cheer(600f);
        }
    }

    public void SpawnCrowd()
    {
        ScanForAreas();
        // The target comes from free seats counted over all scanned areas before any spectator is
        // added.
        int targetNb = Mathf.FloorToInt(
            TotalFreeSpectatorLocationCount()
            * crowdFillRate);

        for (int i = 0; i < targetNb; i++)
        {
            // Picks an area at random among those with room, so spectators spread unevenly over
            // the areas.
            int index = Random.Range(0, areasWithSpace.Count);
            SpectatorArea area = areasWithSpace[index];

            if (area == null)
            {
                continue;
            }

            Spectator spectator = CreateSpectator(null);
            spectator.SetTarget(AttentionFocus);
            AddSpectatorToArea(spectator, area);

            // A spectator still at a zero local position after placement counts as unseated and is
            // destroyed instead of being kept.
            if(spectator.transform.localPosition == Vector3.zero)
            {
                Destroy(spectator.gameObject);
                continue;
            }
            spectators.Add(spectator);
        }
        // The parameter receives targetNb, the number aimed for, which counts iterations that were
        // skipped or destroyed.
        RuntimeManager.StudioSystem.setParameterByName(crowdSizeParameter, targetNb);
        SoundPlayer.Instance.PlayContiniousSound(crowdIdleSoundEvent);
    }

    /// <summary>
    /// Averages the positions of the non-null, active points of interest; with none, the focus goes
    /// to the world origin. Balls at (0,0,4) and (0,0,-2) put it at (0,0,1).
    /// </summary>
    private void AttentionToMeanOfPositions()
    {
        Vector3 AverageTargetsPosition = Vector3.zero;
        int targetNb = 0;

        foreach (var poi in pointsOfInterest)
        {
            if (poi == null || !poi.gameObject.activeInHierarchy) continue;
            targetNb++;
            AverageTargetsPosition += poi.position;

        }
        if (targetNb > 0)
        {
            AverageTargetsPosition /= targetNb;
        }
        AttentionFocus.position = AverageTargetsPosition;
    }

    /// <summary>
    /// Duplicates are kept, so a point added twice weighs double in the average.
    /// </summary>
    public void AddPoI(Transform poi)
    {
        if (pointsOfInterest == null)
        {
            pointsOfInterest = new List<Transform>();
        }
        pointsOfInterest.Add(poi);
    }

    /// <summary>
    /// List.Remove drops only the first match, so a point added twice needs two removals.
    /// </summary>
    public void RemovePoi(Transform poi)
    {
        if (pointsOfInterest == null)
        {
            pointsOfInterest = new List<Transform>();
        }

        if (pointsOfInterest.Contains(poi))
        {
            pointsOfInterest.Remove(poi);
        }
    }

    /// <summary>
    /// Hands players out round robin: with 5 spectators and 2 players, spectators get players 0, 1,
    /// 0, 1, 0.
    /// </summary>
    public void AssignFavourites(List<PlayerItemClient> players)
    {


        int index = 0;
        foreach (var spectator in spectators)
        {
            spectator.SetFavourite(players[index]);
            index++;
            index %= players.Count;
        }



    }

    /// <summary>
    /// Combo and ability actions both start a staggered cheer with default duration and batch size;
    /// other action types are ignored.
    /// </summary>
    public void ProcessAction(PlayerActionType playerActionType)
    {
        switch (playerActionType)
        {
            
            case PlayerActionType.Combo:
                StartCoroutine(CheerStaggered());
                break;
            case PlayerActionType.Ability:
                StartCoroutine(CheerStaggered());
                break;
           
        }
    }

    /// <summary>
    /// Plays the cheer sound once, then cheers batches of specPerFrame spectators, waiting for the
    /// end of a frame after each. With 15 spectators and 7 per frame the loop runs 15 / 7 + 1 = 3
    /// times, cheering 7, 7 and 1; with 14, the third batch is empty, as the index check skips
    /// slots past the end.
    /// </summary>
    public IEnumerator CheerStaggered(float dur = 2.5f, int specPerFrame = 7)
    {
        SoundPlayer.Instance.PlaySound(crowdCheerSoundEvent);
        for (int i = 0; i < spectators.Count / specPerFrame + 1; i++)
        {
            for (int j = 0; j < specPerFrame; j++)
            {
                if (i * specPerFrame + j < spectators.Count)
                {
                    spectators[i * specPerFrame + j].Cheer(dur);
                }
            }
            yield return new WaitForEndOfFrame();
        }
    }
    /// <summary>
    /// Cheers every spectator in one frame, then plays the cheer sound; also runnable from the
    /// inspector's context menu.
    /// </summary>
    [ContextMenu("Cheer")]
    public void Cheer(float dur = 2.5f)
    {
        foreach (var spectator in spectators)
        {
            spectator.Cheer(dur);
        }
        SoundPlayer.Instance.PlaySound(crowdCheerSoundEvent);
    }

    /// <summary>
    /// Hue spans the whole wheel while saturation stays in 0.45 to 0.65 and brightness in 0.85 to
    /// 0.95, so tints are muted but bright.
    /// </summary>
    private Color RandomSpectatorColor()
    {
        const float hueMin = 0f;
        const float hueMax = 1f;

        const float saturationMin = 0.45f;
        const float saturationMax = .65f;

        const float brightnessMin = 0.85f;
        const float brightnessMax = 0.95f;

        float hue = Random.Range(hueMin, hueMax);
        float saturation = Random.Range(saturationMin, saturationMax);
        float brightness = Random.Range(brightnessMin, brightnessMax);

        return UnityEngine.Color.HSVToRGB(hue, saturation, brightness);
    }

    /// <summary>
    /// Instantiates the prefab as a child at this object's position. With randomTexture false the
    /// skin is read from the player's setup data, so a player must be given then.
    /// </summary>
    private Spectator CreateSpectator(PlayerItemClient player, bool randomTexture = true)
    {
        Spectator spectator = Instantiate(prefab, transform.position, Quaternion.identity, transform);

        if (player != null)
        {
            spectator.SetFavourite(player);
        }
        if (randomTexture)
        {
            spectator.SetColor(RandomSpectatorColor());
        }
        else
        {
            spectator.ChangeSkin(player.Player.SetupData.texture);
        }
        spectator.GenerateProps();
        return spectator;
    }

    /// <summary>
    /// Seats the spectator only if the area has a free location, dropping the area from
    /// areasWithSpace once its last one is taken; a full area is left as is.
    /// </summary>
    private void AddSpectatorToArea(Spectator spectator, SpectatorArea area)
    {
        int freeLocationsBeforeAdding = area.FreeLocationCount();
        if (freeLocationsBeforeAdding > 0)
        {
            area.AddSpectatorToFreeLoc(spectator);
            freeLocationsBeforeAdding--;
            if (freeLocationsBeforeAdding == 0)
            {
                areasWithSpace.Remove(area);
            }
        }
    }

    /// <summary>
    /// Only areas with a free location at scan time enter areasWithSpace, while areas keeps all of
    /// them for the seat total.
    /// </summary>
    private void ScanForAreas()
    {
        List<SpectatorArea> result = new List<SpectatorArea>();
        // Rebuilds both lists from the containers, so a rescan lists each area once.
        areas.Clear();
        areasWithSpace.Clear();
        foreach (Transform t in areasContainingTransforms)
        {
            result.AddRange(t.GetComponentsInChildren<SpectatorArea>());
        }
        areas.AddRange(result);
        foreach (SpectatorArea area in result)
        {
            if (area.FreeLocationCount() > 0)
            {
                areasWithSpace.Add(area);
            }
        }
    }

    /// <summary>
    /// Sums free locations over every scanned area, full ones adding zero.
    /// </summary>
    private int TotalFreeSpectatorLocationCount()
    {
        int result = 0;
        foreach (var area in areas)
        {
            result += area.FreeLocationCount();
        }
        return result;

    }

    /// <summary>
    /// Only ball spawn and disable events in the Tennis and Football modes, matched on display
    /// name, change the points of interest; the first event object is taken as the ball.
    /// </summary>
    public void OnMMEvent(DralaLioClientEvent dralaLioEvent)
    {
        string gameName = SingletonMB<GameType>.Instance.gameModeData.displayName;
        BallItemClient targetBall = null;
        switch (dralaLioEvent.EventType)
        {
            case DralaLioEventTypes.OnBallSpawned:
                if (gameName.Equals("Tennis") || gameName.Equals("Football"))
                {
                    targetBall = dralaLioEvent.Objects[0] as BallItemClient;
                    AddPoI(targetBall.transform);
                }
                break;
            case DralaLioEventTypes.OnBallDisabled:
                if (gameName.Equals("Tennis") || gameName.Equals("Football"))
                {
                    targetBall = dralaLioEvent.Objects[0] as BallItemClient;
                    RemovePoi(targetBall.transform);
                }
                break;
        }
    }

    /// <summary>
    /// On the shared StartGame event the idle loop is played with its second argument true.
    /// </summary>
    public void OnMMEvent(DralaLioEvent dralaLioEvent)
    {
        switch (dralaLioEvent.EventType)
        {
            case DralaLioEventTypes.StartGame:
                SoundPlayer.Instance.PlayContiniousSound(crowdIdleSoundEvent, true);
                break;
        }
    }


    /// <summary>
    /// Subscribes to the same two event types OnDisable removes, so a re-enabled manager listens
    /// again.
    /// </summary>
    private void OnEnable()
    {
        this.MMEventStartListening<DralaLioClientEvent>();
        this.MMEventStartListening<DralaLioEvent>();
    }
    private void OnDisable()
    {
        _crowdPrefabAssetRef.ReleaseAsset();
        SoundPlayer.Instance.StopContiniousSound(crowdIdleSoundEvent);
        this.MMEventStopListening<DralaLioClientEvent>();
        this.MMEventStopListening<DralaLioEvent>();

    }
}    
