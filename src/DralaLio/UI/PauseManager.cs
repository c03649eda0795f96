/*
 * Runs a pause menu and its options page. On enable it shows the menu, focuses the main button,
 * loads the FMOD global parameters "Music Volume" and "SFX Volume" into two sliders, and restores
 * the two mute toggles from PlayerPrefs. Each frame it advances a clock for shaders and checks
 * which volume slider has focus, so a "3rdOption" press from any Rewired player mutes or unmutes
 * that channel. Slider values are half the FMOD parameter values, converted in both directions.
 * Mute state is an int where 2 means muted and 0 or 1 mean playing.
 */
using FMOD.Studio;
using FMODUnity;

using System.Collections.Generic;
using BrunoMikoski.AnimationSequencer;
using FMOD;
using Rewired;
using Rewired.Integration.UnityUI;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Debug = UnityEngine.Debug;
using GUID = FMOD.GUID;

namespace DralaLio.UI
{
    public class PauseManager : SingletonMB<PauseManager>
    {
        public GameObject multiplayerMenu;
        public Button mainMultiplayerButton;
        public GameObject optionHolder;
        public GameObject pauseHolder;
        /// <summary>
        /// ActivateButtons makes these interactable again; nothing in this class turns them off.
        /// </summary>
        public List<Button> buttons;
        public Slider musicSlider;

        [SerializeField] private Slider sfxVolumeSlider;
        [SerializeField] private Image fillSFXVolume;
        [SerializeField] private Image blockSFX;
        [SerializeField] private Image toggleSFX;
        [SerializeField] Slider musicVolumeSlider;
        [SerializeField] Image fillMusicVolume;
        [SerializeField] private Image blockMusic;
        [SerializeField] private Image toggleMusic;

        [SerializeField] private Sprite activateSprite;
        [SerializeField] private Sprite stopSprite;

        public AnimationSequencerController hidePause;
        public AnimationSequencerController hideOptions;

        private Material bannerMat;

        protected Input input;

        public void OnEnable()
        {
            multiplayerMenu.SetActive(true);

            // Options start collapsed at zero scale and the pause page starts at full scale, so
            // every opening lands on the pause page no matter where the menu was closed.
            optionHolder.transform.localScale = Vector3.zero;
            pauseHolder.transform.localScale = Vector3.one;

            bannerMat = multiplayerMenu.GetComponent<Image>().canvasRenderer.GetMaterial();

            EventSystem current = EventSystem.current;

            // Clearing the selection first makes the EventSystem send fresh select events even if
            // the button was already selected.
            current.SetSelectedGameObject(null);
            current.SetSelectedGameObject(mainMultiplayerButton.gameObject);
            
            mainMultiplayerButton.Select();

            // Seeds the clock that Update advances with unscaled deltas.
            unscaledTime = Time.time;

            // The listeners are added before the slider values are set, so setting the values
            // below also fires them and updates the fill images. Each is removed first, so
            // repeated openings keep one of each.
            sfxVolumeSlider.onValueChanged.RemoveListener(OnSFXVolumeChanged);
            musicVolumeSlider.onValueChanged.RemoveListener(OnMusicVolumeChanged);
            sfxVolumeSlider.onValueChanged.AddListener(OnSFXVolumeChanged);
            musicVolumeSlider.onValueChanged.AddListener(OnMusicVolumeChanged);

            // The out argument replaces this starting value.
            float volume = 10;
            
            FMODUnity.RuntimeManager.StudioSystem.getParameterByName("Music Volume", out volume);
            // Parameter 10 gives slider 5, and parameter 6 gives 3. Setting the value fires
            // OnMusicVolumeChanged, which writes 3 / 5 * 10 = 6 back, so the parameter is
            // unchanged.
            musicVolumeSlider.value = volume / 10 * 5;
            
            FMODUnity.RuntimeManager.StudioSystem.getParameterByName("SFX Volume", out volume);
            sfxVolumeSlider.value = volume / 10 * 5;

            // GetInt returns 0 for a missing key, so with nothing saved the music shows as
            // playing. Values other than 0, 1 or 2 leave the block image and sprite as they were.
            int musicEnable = PlayerPrefs.GetInt("MusicEnable");
            if (musicEnable == 2)
            {
                blockMusic.gameObject.SetActive(true);
                toggleMusic.sprite = activateSprite;
            }
            else if(musicEnable == 1 || musicEnable == 0)
            {
                blockMusic.gameObject.SetActive(false);
                toggleMusic.sprite = stopSprite;
            }
            
            int SFXEnable = PlayerPrefs.GetInt("SFXEnable");
            if (SFXEnable == 2)
            {
                blockSFX.gameObject.SetActive(true);
                toggleSFX.sprite = activateSprite;
            }
            else if (SFXEnable == 1 || SFXEnable == 0)
            {
                blockSFX.gameObject.SetActive(false);
                toggleSFX.sprite = stopSprite;
            }
        }

        /// <summary>
        /// Refocuses the main button and resets the clock like OnEnable. It does not reset panel
        /// scales or reload the sliders and toggles.
        /// </summary>
        public void ActivatePauseMenu()
        {
            multiplayerMenu.SetActive(true);
            bannerMat = multiplayerMenu.GetComponent<Image>().canvasRenderer.GetMaterial();
            
            EventSystem current = EventSystem.current;
            
            current.SetSelectedGameObject(null);
            current.SetSelectedGameObject(mainMultiplayerButton.gameObject);

            mainMultiplayerButton.Select();

            unscaledTime = Time.time;
        }

        public void ActivateButtons()
        {
            for (int i = 0; i < buttons.Count; i++)
            {
                buttons[i].interactable = true;
            }
        }

        float unscaledTime;

        void Update()
        {
            unscaledTime += Time.unscaledDeltaTime;
            // Shaders that read the global "UnscaledTime" get a clock that keeps moving when
            // Time.timeScale is zero.
            Shader.SetGlobalFloat("UnscaledTime", unscaledTime);

            UpdateOption();
        }

        public void Toggle()
        {
            UIManager.Instance.TogglePauseMenu();
        }

        public void ActivateOptionMenu()
        {
            EventSystem current = EventSystem.current;
            
            current.SetSelectedGameObject(null);
            current.SetSelectedGameObject(musicSlider.gameObject);

            musicSlider.Select();
        }

        public void ShowOptions()
        {
            // Ignores the request while either sequence is playing, so quick presses cannot start
            // overlapping transitions.
            if (hideOptions.IsPlaying || hidePause.IsPlaying)
                return;

            // Showing the options plays the sequence that hides the pause page. It runs on
            // unscaled time so it animates whatever the time scale is.
            hidePause.SetTimeScaleIndependent(true);
            Debug.Log("SHOW OPTIONS");
            hidePause.Play();
        }

        public void HideOptions()
        {
            if (hideOptions.IsPlaying || hidePause.IsPlaying)
                return;

            // Hiding the options plays the other sequence, also on unscaled time.
            hideOptions.SetTimeScaleIndependent(true);
            hideOptions.Play();
        }

        public bool ThirdOptionPressed()
        {
            bool result = false;
            
            // Polls each Rewired player in turn and stops at the first whose "3rdOption" went down
            // this frame. With zero players the result stays false.
            for (int i = 0; i < Rewired.ReInput.players.playerCount; i++)
            {
                result = Rewired.ReInput.players.GetPlayer(i).GetButtonDown("3rdOption");
                
                if (result)
                {
                    break;
                }
            }

            return result;
        }
        
        public void UpdateOption()
        {
            // Only the focused slider shows its toggle icon. The button is read only while a
            // volume slider has focus, so the same press does nothing elsewhere in the menu.
            if (EventSystem.current.currentSelectedGameObject == sfxVolumeSlider.gameObject)
            {
                if (ThirdOptionPressed())
                {
                    ToggleSFX();
                }
                
                toggleMusic.gameObject.SetActive(false);
                toggleSFX.gameObject.SetActive(true);
            }
            else if (EventSystem.current.currentSelectedGameObject == musicVolumeSlider.gameObject)
            {
                if (ThirdOptionPressed())
                {
                    ToggleMusic();
                }
                
                toggleMusic.gameObject.SetActive(true);
                toggleSFX.gameObject.SetActive(false);
            }
            else
            {
                toggleMusic.gameObject.SetActive(false);
                toggleSFX.gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// The ContextMenu attribute lets this be run from the component's inspector menu.
        /// </summary>
        [ContextMenu("ToggleMenu")]
        public void ToggleMusic()
        {
            // A stored 2 unmutes and saves 1. A stored 0 or 1 mutes and saves 2. Any other stored
            // value changes nothing.
            int musicEnable = PlayerPrefs.GetInt("MusicEnable");
            if (musicEnable == 2)
            {
                PlayerPrefs.SetInt("MusicEnable", 1);
                blockMusic.gameObject.SetActive(false);
                SoundManagerDralaLio.Instance.MuteMusic(false);
                toggleMusic.sprite = stopSprite;
            }
            else if(musicEnable == 1 || musicEnable == 0)
            {
                PlayerPrefs.SetInt("MusicEnable", 2);
                blockMusic.gameObject.SetActive(true);
                SoundManagerDralaLio.Instance.MuteMusic(true);
                toggleMusic.sprite = activateSprite;
            }
        }

        public void ToggleSFX()
        {
            // Mirrors ToggleMusic, but mutes through soundPlayer.mute and raises the
            // MusicPreviewStart or MusicPreviewStop event.
            int SFXEnable = PlayerPrefs.GetInt("SFXEnable");
            if (SFXEnable == 2)
            {
                blockSFX.gameObject.SetActive(false);
                PlayerPrefs.SetInt("SFXEnable", 1);
                SoundManagerDralaLio.Instance.soundPlayer.mute = false;
                toggleSFX.sprite = stopSprite;
                DralaLioEvent.Trigger(DralaLioEventTypes.MusicPreviewStart);
            }
            else if (SFXEnable == 1 || SFXEnable == 0)
            {
                blockSFX.gameObject.SetActive(true);
                PlayerPrefs.SetInt("SFXEnable", 2);
                SoundManagerDralaLio.Instance.soundPlayer.mute = true;
                toggleSFX.sprite = activateSprite;
                DralaLioEvent.Trigger(DralaLioEventTypes.MusicPreviewStop);
            }
        }
        
        private void OnSFXVolumeChanged(float volume)
        {
            // This is the inverse of the mapping in OnEnable. Slider 2.5 sets the parameter to 5
            // and the fill to 0.5, and slider 5 fills the image completely.
            FMODUnity.RuntimeManager.StudioSystem.setParameterByName("SFX Volume", volume / 5 * 10);
            fillSFXVolume.fillAmount = volume / 5f;
        }

        private void OnMusicVolumeChanged(float volume)
        {
            FMODUnity.RuntimeManager.StudioSystem.setParameterByName("Music Volume", volume / 5 * 10);
            fillMusicVolume.fillAmount = volume / 5f;
        }

        public void ResetIsInUI()
        {
            // Sets the FMOD global parameter "insideUI" back to 0.
            FMODUnity.RuntimeManager.StudioSystem.setParameterByName("insideUI", 0);
        }
    }
}
