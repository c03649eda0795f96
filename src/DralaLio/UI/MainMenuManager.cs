using System.Linq;
using Rewired;
using UnityEngine;

namespace DralaLio.UI
{
    /// <summary>
    /// The main menu's mode carousel: shows the postcards for the modes with the centre card's
    /// settings open, and the first player's stick turns them.
    /// </summary>
    public class MainMenuManager : MonoBehaviour
    {
        private int lastStick;

        private void Start()
        {
            PostCardManager manager = GetComponentInChildren<PostCardManager>();
            manager.ShowCard(GameType.Instance.singlePlayer);
            // The carousel holds three cards: the menu shows the first three modes.
            manager.UpdatePostCard(GameModeInventory.Instance.MultiplayerModes.Cast<GameModeData>().Take(3).ToList());
            manager.GetCurrentPostCard().SetModeSettings();
        }

        private void Update()
        {
            float x = ReInput.players.GetPlayer(0).GetAxis("Move Horizontal");
            int stick = x > 0.5f ? 1 : x < -0.5f ? -1 : 0;
            if (stick != lastStick && stick != 0)
            {
                PostCardManager manager = GetComponentInChildren<PostCardManager>();
                if (stick > 0)
                {
                    manager.NextMode();
                }
                else
                {
                    manager.PreviousMode();
                }
            }
            lastStick = stick;
        }
    }
}
