/*
 * Switches a ball between its neutral and spike models and swaps materials on the active one
 * according to the ball's modifiers. OnEnable subscribes UpdateModel to the ball's
 * Property_UpdateModel and sets shouldNotChangeModel for POINTS mode; OnDisable unsubscribes.
 * UpdateModel walks the modifier list in order, so later entries act on the result of earlier
 * ones, then points BallItem.model at currentModel's object. The hot-potato material also turns on
 * the ball effects' static-jinxed effect, which ResetMaterial turns off again.
 */
using System.Collections.Generic;
using DG.Tweening;
using DralaLio.Modifiers;
using UnityEngine;

namespace DralaLio.BallComponent
{
    public class ModelHolderManager : MonoBehaviour
    {
        public ModelHolder currentModel;
        public ModelHolder_Spike spikeModel;
        
        
        public ModelHolder neutralModel;
        
        [SerializeField]
        private BallItemClient _ballItem;
        /// <summary>
        /// Falls back to the nearest BallItemClient up the hierarchy when none is assigned in the
        /// inspector, and caches it.
        /// </summary>
        public BallItemClient BallItem
        {
            get
            {
                if (_ballItem == null)
                {
                    _ballItem = GetComponentInParent<BallItemClient>();
                }
                return _ballItem;
            }
            set
            {
                _ballItem = value;
            }
        }

        [Header("Materials")]
        public Material fireMaterial;
        public Material freezeMaterial;
        public Material hotPotatoMaterial;
        
        public bool shouldNotChangeModel;
        
        public void OnEnable()
        {
            BallItem?.Property_UpdateModel.AddEvent(UpdateModel, this, false);
            // Without game mode data the earlier shouldNotChangeModel value is kept.
            if (SingletonMB<GameType>.Instance.gameModeData == null)
                return;
            if (SingletonMB<GameType>.Instance.gameModeData.gameMode == GameMode.POINTS)
            {
                shouldNotChangeModel = true;
            }
            else
            {
                shouldNotChangeModel = false;
            }
        }

        private void OnDisable()
        {
            BallItem?.Property_UpdateModel.RemoveEvent(this);
        }

        public void SetNeutralModel()
        {
            // Returns only when changes are blocked and the neutral model is missing; otherwise
            // the swap happens even in POINTS mode.
            if(shouldNotChangeModel && neutralModel == null)
                return;
            currentModel = neutralModel;
            if (spikeModel != null) spikeModel.gameObject.SetActive(false);
            neutralModel.gameObject.SetActive(true);
        }
        public void SetSpikeModel()
        {
            if(shouldNotChangeModel && spikeModel == null)
                return;
            currentModel = spikeModel;
            spikeModel.gameObject.SetActive(true);
            if (neutralModel != null) neutralModel.gameObject.SetActive(false);
        }
        
        public void ResetMaterial(bool bypass = false)
        {
            // bypass lets ResetToDefault restore materials even when POINTS mode blocks changes.
            if (shouldNotChangeModel && !bypass) return;
            if (spikeModel != null) spikeModel.ResetMaterial();
            if (neutralModel != null)
            {
                neutralModel.ResetMaterial();
                // The static-jinxed effect is turned off only when a neutral model exists.
                BallItem.GetBallFXManager().DisableStaticJinxed();
            }
        }

        public void SetFireMaterial()
        {
            currentModel.SetNewMaterial(fireMaterial);
        }
        
        public void SetFreezeMaterial()
        {
            currentModel.SetNewMaterial(freezeMaterial);
        }
        
        public void SetHotPotatoMaterial()
        {
            currentModel.SetNewMaterial(hotPotatoMaterial);
            BallItem.GetBallFXManager().EnableStaticJinxed();
        }

        /// <summary>
        /// Back to the neutral model (skipped, as the swaps are, when fixed models have none) with
        /// its original materials, for a ball the pool hands out again.
        /// </summary>
        public void ResetToDefault()
        {
            SetNeutralModel();
            ResetMaterial(true);
            // Keeps BallItem.model, which SetState rotates, on the object now active.
            BallItem.model = currentModel.gameObject;
        }
        
        [ContextMenu("UpdateModel")]
        public void UpdateModel(List<BallModifierType> currentModifiers)
        {
            // Example: [SPIKE, ON_FIRE] activates the spike model, then gives it the fire material
            // and burns the ball; [ON_FIRE, ICE] ends on the neutral model, with original
            // materials unless shouldNotChangeModel stops the reset.
            for (int i = 0; i < currentModifiers.Count; i++)
            {
                switch (currentModifiers[i])
                {
                    case BallModifierType.ICE:
                        SetNeutralModel();
                        // Resets both models' materials, so ICE clears a fire, freeze or
                        // hot-potato look set by earlier entries.
                        ResetMaterial();
                        break;
                    case BallModifierType.SPIKE:
                        SetSpikeModel();
                        break;
                    case BallModifierType.ON_FIRE:
                        SetFireMaterial();
                        BallItem.Burn();
                        break;
                    case BallModifierType.FREEZE:
                        SetFreezeMaterial();
                        break;
                    case BallModifierType.HOT_POTATO:
                        SetHotPotatoMaterial();
                        break;
                }
            }
            BallItem.model = currentModel.gameObject;
        }
        
    }
}
