using UnityEngine;

/// <summary>
/// Settings of one level (arena) that the client reads.
/// </summary>
[CreateAssetMenu(fileName = "LevelData", menuName = "DralaLio/Game/LevelData")]
public class LevelData : ScriptableObject
{
    public AmbianceType ambianceType;
}
