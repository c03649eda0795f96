/*
 * Pools client ball objects by name, built from prefabs loaded asynchronously from addressable
 * references in Awake. GetBallFromPool reuses an inactive ball of that name or instantiates a
 * matching loaded prefab, and Release parks a ball under a holder object for its name and
 * deactivates it. A prefab can be used only once its load completes; OnDestroy releases the
 * assets.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.ResourceManagement.AsyncOperations;
using DralaLio;
using DralaLio.BallComponent;

public class PoolManagerClient : SingletonMB<PoolManagerClient>
{
    [SerializeField] private List<AssetReferenceGameObject> ballsPrefabAssetsRef = new List<AssetReferenceGameObject>();
    /// <summary>
    /// Filled as addressable loads finish; lookups match on the prefab object's name.
    /// </summary>
    [SerializeField] private List<BallItemClient> BallsPrefabs = new List<BallItemClient>();
    /// <summary>
    /// Every ball handed out for each name, active or not; an inactive entry is free for reuse.
    /// </summary>
    Dictionary<string, List<BallItemClient>> ballsPool = new Dictionary<string, List<BallItemClient>>();
    /// <summary>
    /// Holder transform per ball name that released balls are parented under.
    /// </summary>
    Dictionary<string, Transform> parents = new Dictionary<string, Transform>();

    public void Awake()
    {
        LoadBalls();
    }
    public BallItemClient GetBallFromPool(string ballName, Vector3 pos = default, Quaternion rot = default)
    {

        // The first request for a name creates its empty pool and holder, even if no prefab
        // matches.
        if (!ballsPool.TryGetValue(ballName, out var pool))
        {
            pool = new List<BallItemClient>();
            ballsPool.Add(ballName, pool);
            GameObject go = new GameObject(ballName + "_Pool");
            go.transform.SetParent(this.transform);
            parents.Add(ballName, go.transform);
        }
        // Scans the whole pool on each call, so cost grows with the number of balls made for that
        // name.
        var notActive = pool.Where(el => !el.gameObject.activeSelf).ToList();


        if (notActive.Count == 0)
        {
            BallItemClient prefab = null;
            for (int i = 0; i < BallsPrefabs.Count; i++)
            {
                var current = BallsPrefabs[i];
                if (current.name.Equals(ballName))
                {
                    prefab = current;
                    break;
                }
            }
            // A name with no loaded prefab, including one asked for before its load completes,
            // logs an error and returns null.
            if (prefab == null)
            {
                Debug.LogError("Prefab Not Found : "+ballName);
                return null;
            } 
            else
            {
                var clone = GameObject.Instantiate(prefab, pos, rot);
                // Renamed to ballName so Release can find its holder by name.
                clone.name = ballName;
                pool.Add(clone);
                return clone;
            }
               

        }
        else
        {

            var ballPooled = notActive[0];
            ballPooled.transform.position = pos;
            ballPooled.transform.rotation = rot;

            ballPooled.gameObject.SetActive(true);
            // A reused ball is detached from its holder to the scene root; a new clone is created
            // with no parent.
            ballPooled.transform.SetParent(null);
            return ballPooled;
        }



    }


    /// <summary>
    /// A ball whose name has no holder is only deactivated and keeps its parent.
    /// </summary>
    public void Release(BallItemClient ball)
    {
        if (parents.TryGetValue(ball.name, out var t))
        {
            ball.transform.SetParent(t);
        }
        ball.gameObject.SetActive(false);
    }
    public void LoadBalls()
    {
        for (int i = 0; i < ballsPrefabAssetsRef.Count; i++)
        {
            ballsPrefabAssetsRef[i].LoadAssetAsync().Completed += OnAddressableLoaded;
        }
    }


    /// <summary>
    /// A failed load adds nothing, so that prefab's name stays unavailable.
    /// </summary>
    public void OnAddressableLoaded(AsyncOperationHandle<GameObject> handle)
    {
        if (handle.Status == AsyncOperationStatus.Succeeded)
        {
            var prefab = handle.Result.GetComponent<BallItemClient>();
            BallsPrefabs.Add(prefab);
        }

    }

    /// <summary>
    /// Releases every loaded prefab asset when the pool goes, as they are loaded once in Awake;
    /// live clones keep existing.
    /// </summary>
    protected override void OnDestroy()
    {
        base.OnDestroy();
        foreach (var ballPrefabAssetRef in ballsPrefabAssetsRef)
        {
            ballPrefabAssetRef.ReleaseAsset();
        }
    }
}
