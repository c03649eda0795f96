/*
 * Routes spawn requests addressed by spawner Id to the matching BallSpawnerClient. Start copies
 * the serialized list, filled by hand or by AutoSetup, into the BallSpawners dictionary. Lookups
 * made before Start therefore find nothing, and when two spawners share an Id the later one in the
 * list wins.
 */
using System.Collections.Generic;
using UnityEngine;

public class BallSpawnerManagerClient : SingletonMB<BallSpawnerManagerClient>
{
    [SerializeField] private List<BallSpawnerClient> ballSpawners = new List<BallSpawnerClient>();

    public Dictionary<byte, BallSpawnerClient> BallSpawners = new Dictionary<byte, BallSpawnerClient>();

    private void Start()
    {
        for (var i = 0; i < ballSpawners.Count; i++)
        {
            BallSpawnerClient spawner = ballSpawners[i];
            BallSpawners[spawner.Id] = spawner;
        }
    }

    public void PlayerSpawn(byte spawnerId, PlayerItemClient player)
    {
        // An unknown Id only logs a warning, and no spawn effect plays.
        if (!BallSpawners.TryGetValue(spawnerId, out BallSpawnerClient ballSpawner))
        {
            Debug.LogWarning("PlayerSpawn, spawner not found");
            return;
        }
        ballSpawner.StartPlayerSpawn(player);
    }

    public void BallSpawn(byte spawnerId, PreSpawnBallType preSpawnBallType, Color color)
    {
        if (!BallSpawners.TryGetValue(spawnerId, out BallSpawnerClient ballSpawner))
        {
            Debug.LogWarning("BallSpawn, spawner not found");
            return;
        }

        ballSpawner.StartBallSpawn(preSpawnBallType, color);
    }

    public void DisableSpawnAlert()
    {
        // This walks the list rather than the dictionary, so spawners hidden behind a duplicate Id
        // are switched off too.
        for (var i = 0; i < ballSpawners.Count; i++)
        {
            ballSpawners[i].enableSpawnAlert = false;
        }
    }

    [ContextMenu("AutoSetup")]
    public void AutoSetup()
    {
        ballSpawners.Clear();
        // Ids are child indices, so children without a spawner leave gaps. For example, children
        // A, (none), B get Ids 0 and 2.
        for (byte i = 0; i < transform.childCount; i++)
        {
            BallSpawnerClient spawner = transform.GetChild(i).GetComponent<BallSpawnerClient>();
            if (spawner != null)
            {
                spawner.Id = i;

                ballSpawners.Add(spawner);
            }
        }
    }
}
