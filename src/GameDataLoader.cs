using UnityEngine;

/// <summary>
/// Prefabs the level spawns from the server's pickable ids.
/// </summary>
public class GameDataLoader : SingletonMB<GameDataLoader>
{
    public GameObject idolClient;
    public GameObject jinxClient;

    protected override void Initialize()
    {
        DontDestroyOnLoad(gameObject);
    }
}
