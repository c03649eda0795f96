using UnityEngine;

/// <summary>
/// One team's id, colours and prop material.
/// </summary>
[CreateAssetMenu(fileName = "TeamSetupData", menuName = "DralaLio/Player/TeamSetupData")]
public class TeamSetupData : ScriptableObject
{
    public byte teamId;
    public Color color = Color.white;
    public Color HighLightColor = Color.white;
    public Material mat;
}
