/*
 * Records which player owns a ball and tints the ball's model with that player's main body colour
 * whenever ownership changes.
 */
using UnityEngine;
using DralaLio.BallComponent;

public class BallOwnerClient : MonoBehaviour
{
    /// <summary>
    /// Starts at byte.MaxValue until SetOwner is first called.
    /// </summary>
    private byte ownerId = 255;

    public byte GetOwner() { return ownerId; }
    public void SetOwner(byte playerId)
    {
        // Repeating the same id does nothing. An id missing from LevelManagerClient's Players
        // still becomes the owner but leaves the colour unchanged.
        if (ownerId == playerId) { return; }

        ownerId = playerId;
        PlayerClient player;

        if (SingletonMB<LevelManagerClient>.Instance.Players.TryGetValue(playerId, out player))
        {
            GetComponent<BallItemClient>().model.GetComponent<ModelHolder>().SetNewColor(player.SetupData.colorPalette.mainBodyColor);
        }
    }
}
