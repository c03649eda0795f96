/*
 * Receives the footstep animation event on a podium model and passes it to the PlayerPodium in a
 * parent, looking that component up once and caching it.
 */
using FMODUnity;
using UnityEngine;

public class PlayerAnimatorEventPodium : MonoBehaviour
{
    private PlayerPodium playerPodium;

    public void PlayFootStep()
    {
        GetPlayerComponentManager().PlayFootStepSound();
    }

    public PlayerPodium GetPlayerComponentManager()
    {
        if (playerPodium == null)
        {
            playerPodium = GetComponentInParent<PlayerPodium>();
        }
        return playerPodium;
    }
}
