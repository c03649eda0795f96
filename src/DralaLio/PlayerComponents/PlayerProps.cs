using System.Collections.Generic;
using UnityEngine;

namespace DralaLio.PlayerComponents{
    /// <summary>
    /// Attaches team bands, the leader crown and an editor test prop to the body armature through
    /// PropManager, all under propHolder.
    /// </summary>
    public class PlayerProps : MonoBehaviour
    {
        [SerializeField] private GameObject headBand;
        [SerializeField] private GameObject wristBand;
        [SerializeField] private Transform propHolder;

        [SerializeField] private GameObject TestProp;
        [SerializeField] private SkinnedMeshRenderer body;
        [SerializeField] private GameObject crownPrefab;

        public bool isPodium = false;

        private List<SkinnedMeshRenderer> teamProps = new List<SkinnedMeshRenderer>();
    
        private PlayerItemClient _playerItem;
    
        void Start()
        {
            // Podium copies skip all setup, so they get no test prop and no crown from the live
            // ranking.
            if(isPodium) { //don't call setups when in podium.
                return;
            }
            if(TestProp != null) //set a testprop for esthetics in editor
                AddTestProp();
            byte playerId;
            // The crown goes only to the player whose id matches the first rank; with no ranked
            // player it is removed.
            if(SingletonMB<ScorePanelManager>.Instance.GetFirstRankId(out playerId)){ //gets player with highest rank
                CrownSetActive(playerId.Equals(PlayerItem.Id)); //crown to highest player
            } else { //no one in it
                CrownSetActive(false);
            }
        }
        

        //update the team attributes with material
        public void UpdateTeamPropsMat(Material mat)
        {
            // Only renderers added by TeamPropsSetActive(true) are recolored, so call that first.
            foreach (var skinnedMeshRenderer in teamProps)
            {
                skinnedMeshRenderer.material = mat;
            }
        }
    
        //set teamprops on or off
        public void TeamPropsSetActive(bool active)
        {
            // teamProps holds the bands worn: a band already worn comes back null and is not added
            // again, and removing the bands empties the list.
            if(active){
                var addedWrist = PropManager.AddPropToArmature(wristBand,body, propHolder, "spine");
                var addedHead = PropManager.AddPropToArmature(headBand,body, propHolder, "spine");
                //add to list to update material later
                if(addedHead != null)
                    teamProps.Add(addedHead);
                if(addedWrist != null)
                    teamProps.Add(addedWrist);
            }
            else
            {
                PropManager.DeletePart(headBand,propHolder);
                PropManager.DeletePart(wristBand,propHolder);
                teamProps.Clear();
            }
        }

        //set crown on or off
        public void CrownSetActive(bool active){
            if(active){
                PropManager.AddPropToArmature(crownPrefab,body, propHolder, "spine");
            }
            else
            {
                PropManager.DeletePart(crownPrefab,propHolder);
            }
        }

        //testing prop, use in editor
        [ContextMenu("Add TestProp")]
        public void AddTestProp()
        {
            PropManager.AddPropToArmature(TestProp,body, propHolder, "spine");
        }

        /// <summary>
        /// Players with no team lose the bands; team players get them and then the team material,
        /// in that order so the new renderers are in the list.
        /// </summary>
        public void SetupTeamProps()
        {
            if (PlayerItem.Team == Team.None)
            {
                TeamPropsSetActive(false);
            }
            else
            {
                TeamPropsSetActive(true);
                UpdateTeamPropsMat(PlayerItem.Player.SetupData.teamSetupData.mat);
            }
        }

        /// <summary>
        /// Lazily resolved from the same GameObject when not assigned.
        /// </summary>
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
