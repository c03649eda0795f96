/*
 * Holds twelve colours for one player as a data asset, each white until set in the inspector;
 * PlayerSetupData points to one palette per player slot, and PlayerSkin applies mainBodyColor as
 * the body highlight.
 */
using UnityEngine;

/// <summary>
/// The colours one player's body, ring, shield and HUD are drawn with.
/// </summary>
[CreateAssetMenu(fileName = "PlayerColorPalette", menuName = "DralaLio/Player/PlayerColorPalette")]
public class PlayerColorPalette : ScriptableObject
{
    public Color mainBodyColor = Color.white;
    public Color mainUiColor = Color.white;
    public Color UiHighlight = Color.white;
    public Color ringColor = Color.white;
    public Color aimCanvasColor = Color.white;
    public Color respawnIndicatorColor = Color.white;
    public Color spawnedBallTint = Color.white;
    public Color scorePanelBackground = Color.white;
    public Color shield = Color.white;
    public Color shieldRim = Color.white;
    public Color idolBG = Color.white;
    public Color idolFill = Color.white;
}
