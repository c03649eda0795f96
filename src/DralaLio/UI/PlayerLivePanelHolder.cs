/*
 * Moves a player-panel container to a preset position that depends on the number of players in the
 * level, and finds child panels by player id. It listens for client events only while enabled.
 * Each InitLevel event reads the current player count and applies the matching entry from pos.
 */
namespace DralaLio.UI {
	using FMODUnity;
	using MoreMountains.Tools;
	using UnityEngine;
	
	public class PlayerLivePanelHolder : MonoBehaviour, MMEventListener<DralaLioClientEvent>
	{
		public Vector3[] pos;

		/// <summary>
		/// Only InitLevel repositions the panel, so the player count is read fresh each time the
		/// level spawns its players.
		/// </summary>
		public virtual void OnMMEvent(DralaLioClientEvent dralaLioEvent )
		{
			if( dralaLioEvent.EventType == DralaLioEventTypes.InitLevel) {
				Initialise();
			}
		}
        private void Initialise() {
	        var count = LevelManagerClient.Instance.PlayersItem.Count;
	        var rectTransform = GetComponent<RectTransform>();
	        // A count of 2 uses pos[0], 3 uses pos[1] and 4 uses pos[2], so pos needs at least
	        // three entries. Any other count, including 1 or 5, returns and leaves the position
	        // unchanged.
	        switch (count) {
		        case 2: {
			        rectTransform.localPosition = pos[0];
			        break;
		        }
		        case 3: {
			        rectTransform.localPosition = pos[1];
			        break;
		        }
		        case 4: {
			        rectTransform.localPosition = pos[2];
			        break;
		        }
		        default: return;
	        }
        }
        
        protected virtual void OnEnable()
		{
			this.MMEventStartListening();
		}

		protected virtual void OnDisable()
		{
			this.MMEventStopListening();
		}
		
        public PlayerLivePanel GetPlayerPanel( byte Id ) {
            // The children are searched on every call. The first panel whose playerId matches is
            // returned, and null is returned when none match; by Unity's default, inactive
            // children are not searched.
            var playerPanels = GetComponentsInChildren<PlayerLivePanel>();
            for (var i = 0; i < playerPanels.Length; i++) {
	            if (playerPanels[i].playerId == Id) {
		            return playerPanels[i];
	            }
            }

            return null;
        }
	}
}
