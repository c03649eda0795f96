/*
 * Shows a player's name on a background tinted with their palette's main UI color; Init fills both
 * while hiding them, and only Show makes them visible.
 */
using UnityEngine;
using UnityEngine.UI;

namespace DralaLio.PlayerComponents
{
    public class NameCanvas : MonoBehaviour
    {
        public Text playerName;
        public SpriteRenderer background;

        public void Init(global::PlayerItemClient playerItem)
        {
            playerName.enabled = false;
            background.enabled = false;
            playerName.text = playerItem.Player.Name;
            background.color = playerItem.Player.SetupData.colorPalette.mainUiColor;
        }
        
        public void Show()
        {
            playerName.enabled = true;
            background.enabled = true;
        }
    }
}
