/*
 * Deploys and retracts a ball's spikes based on its speed. canKill turns true when the ball leaves
 * IDLE and false when it returns to IDLE, and each change scales the spikes up or down with a
 * linear DOTween. OnEnable subscribes to the ball's Property_SpeedState and to canKill; OnDisable
 * unsubscribes. The ball is found in the parent hierarchy on first use and cached.
 */
using DralaLio.BallComponent;
using UnityEngine;
using DG.Tweening;

namespace DralaLio.Modifiers
{
    
    public class SpikeBallClient : MonoBehaviour
    {
        
        [SerializeField]
        private float scaleDeployed = 108;

        [SerializeField]
        private float scaleRetracted = 10;
        
        [SerializeField]
        private float timeToDeploy = .1f;

        [SerializeField]
        private float timeToRetract = .4f;
        
        public bool alwaysEnabled = false;

        public GameObject spikes;
        Animator deployAnimator;

        public Property<bool> canKill = new Property<bool>();
        
        Tween spikeTween;

        BallItemClient ballItem = null;
        
        void OnEnable()
        {
            OnActivate();
        }
        
        void OnDisable()
        {
            OnDeactivate();
        }
        public void Reset()
        {
        }
        
        public virtual void OnActivate()
        {
            GetBallItem().Property_SpeedState.AddEventAndFire(SpeedStateChangedClient, this, false);
            canKill.AddEventAndFire(CanKillChanged, this, false); 
        }

        public void DeploySpikes()
        {
            // A running tween is killed first, so deploy and retract never fight over the scale.
            if (spikeTween != null && spikeTween.IsPlaying())
            {
                spikeTween.Kill();
            }

            // With the defaults, the scale goes to 108 in 0.1 s when deploying and to 10 in 0.4 s
            // when retracting.
            spikeTween = spikes.transform.DOScale(scaleDeployed, timeToDeploy).SetEase(Ease.Linear);
        }

        public void RetractSpikes()
        {
            if (spikeTween != null && spikeTween.IsPlaying())
            {
                spikeTween.Kill();
            }

            spikeTween = spikes.transform.DOScale(scaleRetracted, timeToRetract).SetEase(Ease.Linear);
        }
        
        public virtual void OnDeactivate()
        {
            GetBallItem().Property_SpeedState.RemoveEvent(SpeedStateChangedClient);
            // Set false while CanKillChanged is still subscribed, so the spikes can retract before
            // the listener is removed.
            canKill.Value = false;
            canKill.RemoveEvent(CanKillChanged);
        }

        /// <summary>
        /// Only clears canKill; the next speed change to a non-IDLE state sets it again.
        /// </summary>
        public virtual void Retract()
        {
            canKill.Value = false;
        }
        
        
        protected virtual void SpeedStateChangedClient(SpeedState speedState)
        {
            // Acts only on transitions: canKill stays true until IDLE, and moving between two
            // non-IDLE states changes nothing.
            if (canKill.Value)
            {
                if (speedState == SpeedState.IDLE)
                {
                    canKill.Value = false;
                }
            }
            else
            {
                if (speedState != SpeedState.IDLE)
                {
                    canKill.Value = true;
                }
            }
        }
        
        protected virtual void CanKillChanged(bool canKill)
        {
            if (canKill)
            {
                DeploySpikes();
            }
            else
            {
                RetractSpikes();
            }
        }
        
        public BallItemClient GetBallItem()
        {
            if (ballItem == null)
            {
                ballItem = GetComponentInParent<BallItemClient>();
            }
            return ballItem;
        }
        
    }
}
