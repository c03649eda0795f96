/*
 * Forwards EndSpawn to the linked ball spawner.
 */
using UnityEngine;

public class SpawnerAnimatorLink : MonoBehaviour
{
    public BallSpawnerClient spawner;

    public void EndSpawn()
    {
        spawner.EndSpawn();
    }
}
