/*
 * Plays a player's FMOD sounds as a SoundManager subclass, with each event path assigned in the
 * inspector. OnEnable subscribes to the queue's MaxCharge event, the effect manager's freeze
 * property, the getting-kicked event and state changes, and OnDisable removes them and stops the
 * looping sounds. GetPlayerItem finds the PlayerItemClient on the root transform when Init has not
 * yet supplied it, so the subscriptions can be made before Init runs.
 */
using FMODUnity;
using DralaLio;
using UnityEngine;

    public class PlayerSoundManager : SoundManager
    {
        [EventRef] public string fallingSoundEvent = "";
        [EventRef] public string playerGoalSoundEvent = "";
        [EventRef] public string footStepSoundEvent = "";
        [EventRef] public string firstSpawnSoundEvent = "";

        [EventRef] public string burnSoundEvent = "";
        [EventRef] public string freezeSoundEvent = "";

        [EventRef] public string kickVoxSoundEvent = "";
        [EventRef] public string kickSoundEvent = "";
        [EventRef] public string kickLockedSoundEvent = "";
        [EventRef] public string kickReleasedSoundEvent = "";
        [EventRef] public string interKickSoundEvent = "";

        [EventRef] public string chargingSoundEvent = "";
        [EventRef] public string releaseSoundEvent = "";
        [EventRef] public string releaseMaxChargeSoundEvent = "";
        [EventRef] public string maxChargeSoundEvent = "";

        [EventRef] public string gettingKickedSoundEvent = "";
        [EventRef] public string explosionSoundEvent = "";
        [EventRef] public string countdownSoundEvent = "";

        private PlayerItemClient playerItem;
        
        public void Init(PlayerItemClient playerItem)
        {
            this.playerItem = playerItem;
        }

        protected override void OnEnable()
        {
            base.OnEnable();
            
            GetPlayerItem().GetPlayerQueue().MaxCharge.AddEvent(OnQueueMaxCharge, this, true);
            GetPlayerItem().playerEffectManager.Property_Freeze.AddEventAndFire(OnFreezeChanged, this, true);
            GetPlayerItem().Property_GettingKicked.AddEvent(PlayGettingKickedSound, this, true);
            // This subscription follows a GetPlayerItem call, so the playerItem field read by
            // OnStateChange is already set.
            GetPlayerItem().StateManager.GetStateMachine().OnStateChange += OnStateChange;
        }
        
        protected override void OnDisable()
        {
            base.OnDisable();
            
            StopContiniousChargingSound();
            GetPlayerItem().GetPlayerQueue().MaxCharge.RemoveEvent(this);
            GetPlayerItem().playerEffectManager.Property_Freeze.RemoveEvent(this);
            GetPlayerItem().Property_GettingKicked.RemoveEvent(this);
            GetPlayerItem().StateManager.GetStateMachine().OnStateChange -= OnStateChange;
            StopContiniousCountdownSound();
        }

        public void PlayGoalSound()
        {
            bool isPlayingGoalSound = true;
            
            // In SuperChairs the goal sound plays only when the random value exceeds 0.75, roughly
            // one goal in four.
            if (GameType.Instance.gameModeData.multiplayerGameMode == MultiplayerGameMode.SuperChairs)
            {
                isPlayingGoalSound = UnityEngine.Random.Range(0.0f, 1.0f) > 0.75f;
            }

            if (isPlayingGoalSound)
            {
                soundPlayer.PlaySound(playerGoalSoundEvent, true);
            }
        }
        
        public void PlayFootStepSound()
        {
            soundPlayer.PlaySound(footStepSoundEvent, false);
        }

        public void PlayFirstSpawnSound()
        {
            soundPlayer.PlaySound(firstSpawnSoundEvent, false);
        }
        
        public void PlayFallingSound()
        {
            soundPlayer.PlaySound(fallingSoundEvent, true);
        }

        private void OnFreezeChanged(bool freeze)
        {
            if (freeze)
            {
                PlayFreezeSound();
            }
        }

        private void PlayFreezeSound()
        {
            soundPlayer.PlaySound(freezeSoundEvent, true);
        }

        /// <summary>
        /// Starting to burn plays a one-shot and the loop; stopping ends only the loop.
        /// </summary>
        protected override void OnBurnChanged(bool burning)
        {
            if (burning)
            {
                PlayBurnSound();
                PlayContiniousBurnSound();
            }
            else
            {
                StopContiniousBurnSound();
            }
        }
        
        private void PlayBurnSound()
        {
            soundPlayer.PlaySound(burnSoundEvent, true);
        }
        
        public void PlayKickSound()
        {
            soundPlayer.PlaySound(kickSoundEvent, true);
        }

        public void PlayKickVoxSound()
        {
            soundPlayer.PlaySound(kickVoxSoundEvent, true);
        }

        public void PlayKickLockedSound()
        {
            soundPlayer.PlaySound(kickLockedSoundEvent, false);
        }

        private void OnQueueMaxCharge()
        {
            PlayMaxChargeSound();
        }

        public void StopContiniousChargingSound()
        {
            soundPlayer.StopContiniousSound(chargingSoundEvent);
        }

        public void PlayContiniousChargingSound()
        {
            soundPlayer.PlayContiniousSound(chargingSoundEvent);
        }

        public void PlayReleaseSound()
        {
            soundPlayer.PlaySound(releaseSoundEvent, true);
        }

        public void PlayReleaseMaxChargeSound()
        {
            soundPlayer.PlaySound(releaseMaxChargeSoundEvent, true);
        }

        private void PlayMaxChargeSound()
        {
            soundPlayer.PlaySound(maxChargeSoundEvent, false);
        }

        public void PlayGettingKickedSound()
        {
            soundPlayer.PlaySound(gettingKickedSoundEvent, true);
        }

        /// <summary>
        /// The playing check keeps repeated calls from stacking the countdown loop.
        /// </summary>
        public void PlayContiniousCountdownSound()
        {
            if(soundPlayer.IsContiniusSoundPlaying(countdownSoundEvent))
                return;
            
            soundPlayer.PlayContiniousSound(countdownSoundEvent);
        }
        
        public void StopContiniousCountdownSound()
        {

            soundPlayer.StopContiniousSound(countdownSoundEvent);
        }

        public void PlayExplosionSound()
        {
            soundPlayer.PlaySound(explosionSoundEvent, false);
        }

        /// <summary>
        /// Kick, Charge and Fall each start their sound on entry. The charging loop is stopped
        /// whenever the previous state was Charge, whatever the new state is.
        /// </summary>
        private void OnStateChange()
        {
            PlayerState currentState = playerItem.StateManager.GetStateMachine().CurrentState;
            PlayerState previousState = playerItem.StateManager.GetStateMachine().PreviousState;

            switch (currentState)
            {
                case PlayerState.Kick:

                    PlayKickSound();
                    PlayKickVoxSound();
                    break;
                
                case PlayerState.Charge:

                    PlayContiniousChargingSound();
                    break;
                
                case PlayerState.Fall:

                    PlayFallingSound();
                    break;
                
                case PlayerState.Freeze:
                    break;
                
                case PlayerState.Stun:
                    break;
            }

            if(previousState == PlayerState.Charge)
            {
                StopContiniousChargingSound();
            }
        }
        
        /// <summary>
        /// Searches the root of the hierarchy, not this GameObject, and caches the result.
        /// </summary>
        public PlayerItemClient GetPlayerItem()
        {
            if (playerItem == null)
            {
                playerItem = transform.root.GetComponent<PlayerItemClient>();
            }
            
            return playerItem;
        }
    }
