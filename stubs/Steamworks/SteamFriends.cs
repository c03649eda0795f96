// Stand-in for the Steamworks friends API's overlay event: the overlay opens or closes only when the host says so.
using System;
using UnityEngine;

namespace Steamworks
{
    public static class SteamFriends
    {
        public static event Action<bool> OnGameOverlayActivated;

        static SteamFriends()
        {
            Engine.OnReset += () => OnGameOverlayActivated = null;
        }

        public static void RaiseGameOverlayActivated(bool active)
        {
            OnGameOverlayActivated?.Invoke(active);
        }
    }
}
