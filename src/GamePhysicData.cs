using UnityEngine;

/// <summary>
/// Physics settings the client reads; ball speeds are scaled to 0..1 for sound parameters.
/// </summary>
[CreateAssetMenu(fileName = "GamePhysicData", menuName = "DralaLio/Game/GamePhysicData")]
public class GamePhysicData : ScriptableObject
{
    public float ballMaxSpeed = 20f;

    public float GetBallSpeedScaled(float speed)
    {
        return ballMaxSpeed > 0f ? Mathf.Clamp01(speed / ballMaxSpeed) : 0f;
    }
}
