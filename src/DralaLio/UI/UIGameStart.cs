/*
 * Runs the ready-go intro. StartReadyGoAnim plays the animation sequencer, and the sound methods
 * play one FMOD event with a count parameter of 1, 2 or 3. PlayFirstSound links that parameter
 * into readyGoCountId, so it must run before PlaySecondSound, PlayThirdSound or goCallback. The
 * SoundPlayer and the text components are looked up on first use and then cached.
 */
using BrunoMikoski.AnimationSequencer;
using FMOD.Studio;
using FMODUnity;
using MoreMountains.Feedbacks;
using MoreMountains.Tools;
using DralaLio;
using TMPro;
using UnityEngine;

namespace DralaLio.UI
{
    public class UIGameStart : MonoBehaviour
    {
        public AnimationSequencerController startAnim;
        Animator animator;
        [SerializeField] private Transform readyHolder;
        [SerializeField] private Transform goHolder;
        TextMeshProUGUI goText;
        TextMeshProUGUI readyText;
        [SerializeField] private float timeBeforeGo = 1.2f;
        
        private TextMeshProUGUI GetTextMeshGo()
        {
            if (goText == null)
            {
                goText = goHolder.GetComponent<TextMeshProUGUI>();
            }

            return goText;
        }
        
        TextMeshProUGUI GetTextMeshReady()
        {
            if (readyText == null)
            {
                readyText = readyHolder.GetComponent<TextMeshProUGUI>();
            }

            return readyText;
        }

        private SoundPlayer _soundPlayer;
        /// <summary>
        /// Fetched from this GameObject on first get and cached; the setter lets another
        /// SoundPlayer be assigned instead.
        /// </summary>
        public SoundPlayer SoundPlayer
        {
            get
            {
                if (_soundPlayer == null)
                {
                    _soundPlayer = GetComponent<SoundPlayer>();
                }

                return _soundPlayer;
            }
            set => _soundPlayer = value;
        }

        [EventRef]
        public string readyGoSoundEvent = "";

        public string readyGoCountName = "";
        /// <summary>
        /// Parameter id passed by ref to LinkEventWithParameter and then shared by all three
        /// PlaySound calls.
        /// </summary>
        FMOD.Studio.PARAMETER_ID readyGoCountId;
        
        private void Start()
        {
            animator = GetComponent<Animator>();
        }

        public void ActivatePlayer()
        {
        }

        public void PlayFirstSound()
        {
            this.SoundPlayer.LinkEventWithParameter(readyGoSoundEvent,readyGoCountName,  ref readyGoCountId);
            this.SoundPlayer.PlaySound(readyGoSoundEvent, ref readyGoCountId, 1);
        }
        
        public void PlaySecondSound()
        {
            this.SoundPlayer.PlaySound(readyGoSoundEvent, ref readyGoCountId, 2);
        }
        
        public void PlayThirdSound()
        {
            this.SoundPlayer.PlaySound(readyGoSoundEvent, ref readyGoCountId, 3);
        }
      
        /// <summary>
        /// ContextMenu lets this be run from the component's inspector menu.
        /// </summary>
        [ContextMenu("animTest")]
        public void StartReadyGoAnim()
        {
            startAnim.Play();
        }

        /// <summary>
        /// Runs ActivatePlayer, then plays the third count of the ready-go sound.
        /// </summary>
        public void goCallback()
        {
            ActivatePlayer();
            PlayThirdSound();
        }
    }
}
