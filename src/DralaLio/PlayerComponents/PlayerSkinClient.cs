/*
 * Applies a player's skin. The base skin comes from the player's setup data. Players in a team
 * also get the team's highlight color. When testData is set in the inspector, the base texture and
 * shield colors are then overwritten from it. PlayerItem is fetched lazily, while the context-menu
 * helpers look up PlayerItemClient themselves and stop quietly when there is none.
 */
using UnityEngine;

namespace DralaLio.PlayerComponents{
    public class PlayerSkinClient : PlayerSkin
    {
        [SerializeField] private PlayerSetupData testData = null;
        public bool autoSetOnStart = true;

        private PlayerItemClient _playerItem;
        
        [ContextMenu("Update with texture")]
        public void Init()
        {
            // The team is read through PlayerItem, so this overload needs a PlayerItemClient on
            // the same object.
            Init(PlayerItem.Team);
        }

        public void Init(Team team)
        {
            updateSkinWithPlayerData();
            if (team != Team.None)
            {
                // The team path dereferences PlayerItem.Player, so a PlayerItemClient must be
                // present for any team other than None.
                var teamData =  PlayerItem.Player.SetupData.teamSetupData;
                ChangeHighlightSkinColor(teamData.HighLightColor);
            }
            if (testData != null)
            {
                SetToTestData();
            }
        }
        
        [ContextMenu("Update with data")]
        public void updateSkinWithPlayerData()
        {
            var playerItem =  GetComponent<PlayerItemClient>();
            if (playerItem == null)
            {
                return;
            }
            UpdateSkinWithGivenData(playerItem.Player.SetupData);
        }
        
        [ContextMenu("Set to test Data")]
        public void SetToTestData()
        {
            // The base texture is changed before the player check, so it still applies on an
            // object without a PlayerItemClient; only the shield colors need one.
            ChangeBaseSkin(testData.texture);
            var playerItem =  GetComponent<PlayerItemClient>();
            if (playerItem == null)
            {
                return;
            }
            playerItem.PlayerFXManager.SetShieldColors(testData.colorPalette.shield, testData.colorPalette.shieldRim);
        }

        public PlayerItemClient PlayerItem
        {
            get
            {
                if (_playerItem == null)
                    _playerItem = GetComponent<PlayerItemClient>();
                return _playerItem;
            }
            set => _playerItem = value;
        }
    }
}
