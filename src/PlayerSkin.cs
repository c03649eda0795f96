using UnityEngine;

/// <summary>
/// A player's body look: the skin texture and the highlight colour on the body material.
/// </summary>
public class PlayerSkin : MonoBehaviour
{
    public Renderer bodyRenderer;

    /// <summary>
    /// The palette's body colour is the highlight until a team colour replaces it.
    /// </summary>
    public void UpdateSkinWithGivenData(PlayerSetupData data)
    {
        if (data == null)
        {
            return;
        }
        ChangeBaseSkin(data.texture);
        if (data.colorPalette != null)
        {
            ChangeHighlightSkinColor(data.colorPalette.mainBodyColor);
        }
    }

    public void ChangeBaseSkin(Texture texture)
    {
        if (bodyRenderer != null)
        {
            bodyRenderer.material.SetTexture("_MainTex", texture);
        }
    }

    public void ChangeHighlightSkinColor(Color color)
    {
        if (bodyRenderer != null)
        {
            bodyRenderer.material.SetColor("_HighlightColor", color);
        }
    }
}
