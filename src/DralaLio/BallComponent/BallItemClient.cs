/*
 * Client-side ball that applies state snapshots and reaches its child sound and effects
 * components. Init prepares a pooled ball for reuse: it assigns the id, resets, unburns, restores
 * the default model and sets a fresh owner value. SetState copies position, rotation, scale and
 * velocity from a BallItemState and assigns the speed state. Property_UpdateModel carries modifier
 * lists to listeners such as ModelHolderManager.
 */
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

namespace DralaLio.BallComponent
{
    public class BallItemClient : ComponentManagerClient
    {
        public ModelHolderManager ModelHolderManager;
        
        public BallOwnerClient BallOwner { private set; get; }
        
        private BallSoundManager _soundManager;

        public BallSoundManager BallSoundManager
        {
            get
            {
                // Found among the children on first use, then cached.
                if (_soundManager == null)
                {
                    _soundManager = GetComponentInChildren<BallSoundManager>();
                }
                return _soundManager;
            }
        }

        FXManager fxManager;
        
        public FXManager GetBallFXManager()
        {
            if (fxManager == null)
            {
                fxManager = GetComponentInChildren<BallFXManager>();
            }

            return fxManager;
        }

        private void Awake()
        {
            BallOwner = GetComponent<BallOwnerClient>();
        }

        public void Init(byte id)
        {
            Id = id;
            Reset(true);
            // A pooled ball may come back from a ball that burned, with its model, materials and owner.
            UnBurn();
            ModelHolderManager.ResetToDefault();
            BallOwner?.SetOwner(255);
        }

        public void Tick()
        {
        }

        public PropertyEvent<List<BallModifierType>> Property_UpdateModel = new PropertyEvent<List<BallModifierType>>();
        
        public void SetState(BallItemState ballItemState)
        {
            SpeedState speedState = (SpeedState)ballItemState.SpeedState;
            transform.position = ballItemState.Position;
            // Rotation goes to the model object, not the root; ModelHolderManager repoints model
            // at whichever model is active.
            model.transform.rotation = ballItemState.Rotation;
            transform.localScale = ballItemState.LocalScale; 
            CurrentVelocity = ballItemState.Velocity;
            // Assigns only on a change, so an unchanged speed state never reaches the property.
            if(Property_SpeedState.Value != speedState)
            {
                Property_SpeedState.Value = speedState;
            }
            BallOwner?.SetOwner(ballItemState.Owner);
        }
    }
}
