/*
 * Holds at most one spectator per seat. Registering destroys any spectator already there, then
 * homes the new one at this location.
 */
using UnityEngine;

public class SpectatorLocation : MonoBehaviour
{
    [SerializeField] Spectator spectator;

    public bool HasSpectator()
    {
        return spectator!=null;
    }

    public void RegisterSpectator(Spectator spec)
    {
        if (spectator != null)
        {
            Destroy(spectator.gameObject);
            spectator = null;
        }
        
        spectator = spec;
        spectator.SetHome(this);
    }
}
