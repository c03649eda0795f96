/*
 * Shows one player on the results podium. Init applies the player's skin and ring colour with the
 * ring component disabled, and picks a facial expression by finishing order, adding a crown for
 * the first place. While enabled it listens for DralaLioClientEvent; an InitiateGroundBurn event
 * starts the burn animation, flame particles and burn sounds. Disabling stops the looping burn
 * sound and the listening.
 */
using MoreMountains.Tools;
using DralaLio;
using DralaLio.BallComponent;
using DralaLio.PlayerComponents;
using UnityEngine;


    public class PlayerPodium : MonoBehaviour, MMEventListener<DralaLioClientEvent>
    {
        [SerializeField] private string burningBallSoundEvent = "";
        [SerializeField] private string burnSoundEvent = "";
        [SerializeField] private string footStepSoundEvent = "";

        [SerializeField] private Face face;
        [SerializeField] private Ring ring;
        [SerializeField] private PlayerSkinClient skin;
        [SerializeField] private Animator Animator;
        [SerializeField] private ParticleSystem Flame;
        [SerializeField] private SoundPlayer soundPlayer;
        
        /// <summary>
        /// Order 0 gets an open smile and the crown; orders 1 to 3 get smile, angry and scared; any
        /// other order keeps the current face.
        /// </summary>
        public void Init(byte order, PlayerSetupData playerSetupData)
        {
            skin.UpdateSkinWithGivenData(playerSetupData);
            ring.ChangeRingColor(playerSetupData.colorPalette.ringColor);
            ring.enabled = false;

            // Setup Podium order face, and add crown to first player
            if (order == 0)
            {
                face.ChangeExpression("openSmile");
                GetComponent<PlayerProps>().CrownSetActive(true);
            } 
            else if (order == 1)
            {
                face.ChangeExpression("smile");
            } 
            else if (order == 2)
            {
                face.ChangeExpression("angry");
            } 
            else if (order == 3)
            {
                face.ChangeExpression("scared");
            }
        }
        
        void StartBurnPlayer()
        {
            StartBurnAnimation();
            StartBurnFx();
            PlayBurnSound();
        }
        
        /// <summary>
        /// Sets the Animator parameters to running values so the player runs while burning.
        /// </summary>
        private void StartBurnAnimation()
        {
            Animator.SetFloat("Speed", 5f);
            Animator.SetFloat("Chassed",  1f);
            Animator.SetBool("Standing", true);
        }
        
        private void StartBurnFx()
        {
            Flame.gameObject.SetActive(true);
            Flame.Play();
        }
        
        private void PlayBurnSound()
        {
            soundPlayer.PlaySound(burnSoundEvent, true);
            PlayContiniousBurnSound();
        }
        
        /// <summary>
        /// The playing check stops the looping sound from being stacked.
        /// </summary>
        protected void PlayContiniousBurnSound()
        {
            if (soundPlayer.IsContiniusSoundPlaying(burningBallSoundEvent))
                return;
            
            soundPlayer.PlayContiniousSound(burningBallSoundEvent);
        }
        
        protected void StopContiniousBurnSound()
        {
            soundPlayer.StopContiniousSound(burningBallSoundEvent);
        }
        
        public void PlayFootStepSound()
        {
            soundPlayer.PlaySound(footStepSoundEvent, false);
        }
        
        /// <summary>
        /// Stops the loop so it does not outlive the podium, then stops listening.
        /// </summary>
        protected void OnDisable()
        {
            StopContiniousBurnSound();
            this.MMEventStopListening<DralaLioClientEvent>();
        }
        
        protected virtual void OnEnable()
        {
            this.MMEventStartListening<DralaLioClientEvent>();
        }
        
        public void OnMMEvent(DralaLioClientEvent dralaLioEvent)
        {
            if (dralaLioEvent.EventType == DralaLioEventTypes.InitiateGroundBurn)
            {
                StartBurnPlayer();
            }
        }
    }
