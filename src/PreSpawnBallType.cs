/// <summary>
/// Kind of ball a spawner prepares. The name plus "Client" is the pool key and prefab name.
/// </summary>
public enum PreSpawnBallType
{
    Ball,
    SpikeBall,
    TimerExploseBall,
    DodgeBall
}
