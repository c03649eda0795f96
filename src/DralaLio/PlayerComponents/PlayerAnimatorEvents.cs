/*
 * Forwards footstep calls to the sound manager of the PlayerItemClient found on this object or a
 * parent, looking it up on first use and caching it afterward.
 */
using UnityEngine;

namespace DralaLio.PlayerComponents
{
    public class PlayerAnimatorEvents : MonoBehaviour
    {
        private PlayerItemClient playerItem;

        public void PlayFootStep()
        {
            GetPlayerComponentManager().PlayerSoundManager.PlayFootStepSound();
        }
        
        public PlayerItemClient GetPlayerComponentManager()
        {
            if (playerItem == null)
            {
                playerItem = GetComponentInParent<PlayerItemClient>();
            }
            return playerItem;
        }
    }
}
