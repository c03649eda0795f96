using UnityEngine;

/// <summary>
/// One player slot's look: skin texture, icons and palette. teamSetupData is set when teams are
/// dealt.
/// </summary>
[CreateAssetMenu(fileName = "PlayerSetupData", menuName = "DralaLio/Player/PlayerSetupData")]
public class PlayerSetupData : ScriptableObject
{
    public Texture texture;
    public Sprite Icon;
    public Sprite IconBg;
    public Sprite LifeSprite;
    public PlayerColorPalette colorPalette;
    public TeamSetupData teamSetupData;
}
