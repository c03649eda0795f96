using UnityEngine;

/// <summary>
/// The preset a match is played with (GameType.modeData).
/// </summary>
[CreateAssetMenu(fileName = "ModeData", menuName = "DralaLio/Game/ModeData")]
public class ModeData : ScriptableObject
{
    public GamePreset type;
}
