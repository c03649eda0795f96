/*
 * Shows a single postcard across scene loads while a game mode loads. Awake makes the first
 * instance the static Instance and destroys any later one. It then keeps the canvas across scene
 * loads, fills the title, description and illustration from GameType's current mode data, and
 * plays the show sequence. Every frame it checks the active scene and the scene loader, and it
 * destroys the canvas when the menu, podium or demo scene is active or about to load. Center, Flip
 * and Hide pair their sequencers with FMOD sounds played through a SoundPlayer that is fetched on
 * first use.
 */
using System.Collections.Generic;
using BrunoMikoski.AnimationSequencer;
using FMODUnity;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace DralaLio.UI
{
    public class PostCardLoadingScreen : ModePostcard
    {
        public static PostCardLoadingScreen Instance;


        public AnimationSequencerController showSequencer;
        public AnimationSequencerController centerSequencer;
        public AnimationSequencerController flipSequencer;
        public AnimationSequencerController hideSequencer;

        public Canvas postCardCanvas;

        public GameObject back;

        public TextMeshProUGUI ModeTitle;
        public TextMeshProUGUI ModeDescription;

        public List<ModeDescription> modeDescriptions;

        private SoundPlayer _soundPlayer;

        public EventReference uiPressed;

        /// <summary>
        /// Looks up the SoundPlayer component on first access and caches it; a value can also be
        /// assigned directly.
        /// </summary>
        public SoundPlayer SoundPlayer
        {
            get
            {
                if (_soundPlayer == null)
                    _soundPlayer = GetComponent<SoundPlayer>();

                return _soundPlayer;
            }
            set => _soundPlayer = value;
        }

        public void Awake()
        {
            // A duplicate only destroys itself.
            if (Instance != null)
            {
                Destroy(gameObject);
                return;
            }
            else
            {
                Instance = this;
            }


            MultiplayerModeData gamemodedata = GameType.Instance.gameModeData;

            // Only the canvas is kept across loads, and DestroyCanvas removes that same object.
            DontDestroyOnLoad(postCardCanvas);

            gameModeIllustration.sprite = gamemodedata.illustration;

            ModeTitle.text = gamemodedata.displayName;
            ModeDescription.text = gamemodedata.gameModeDescription;

            showSequencer.Play();
        }

        public void  Update()
        {
            var currentscene = SceneManager.GetActiveScene().name;

            // These scene names are compared exactly, so a renamed scene would leave the canvas
            // alive.
            if(currentscene == "DemoHeroFest" || currentscene == "Podium" || currentscene == "MainMenu")
            {
                DestroyCanvas();
            }else if(AddressableSceneManager.Instance.IsLoadingPodiumNext() || AddressableSceneManager.Instance.IsLoadingMainMenuNext())
            {
                DestroyCanvas();
            }
        }

        /// <summary>
        /// Activates the first entry whose mode matches the current mode; other entries keep
        /// whatever active state they already had.
        /// </summary>
        public void SetDescription()
        {
            MultiplayerModeData gamemodedata = GameType.Instance.gameModeData;
            for (int i = 0; i < modeDescriptions.Count; i++)
            {
                if (gamemodedata.multiplayerGameMode == modeDescriptions[i].mode)
                {
                    modeDescriptions[i].gameObject.SetActive(true);
                    break;
                }
            }
        }


        /// <summary>
        /// Swaps between the illustration and the back, and fills the description only when the
        /// back becomes visible.
        /// </summary>
        public void ChangePostCardBack()
        {
            if (back.activeSelf)
            {
                back.SetActive(false);
                gameModeIllustration.gameObject.SetActive(true);
            }
            else
            {
                back.SetActive(true);
                gameModeIllustration.gameObject.SetActive(false);

                SetDescription();
            }
        }

        public void Center()
        {
            centerSequencer.Play();
            SoundPlayer.PlaySound(flipPostcard.Guid);
        }
        public void Flip()
        {
            flipSequencer.Play();
            SoundPlayer.PlaySound(flipPostcard.Guid);
            SoundPlayer.PlaySound(uiPressed.Guid);
        }

        /// <summary>
        /// This method hides the base Hide rather than overriding it, because the base method is
        /// not virtual. A call made through a ModePostcard reference therefore plays hideSequence
        /// with no sound.
        /// </summary>
        public void Hide()
        {
            hideSequencer.Play();
            SoundPlayer.PlaySound(flipPostcard.Guid);
            SoundPlayer.PlaySound(uiPressed.Guid);
        }

        public void DestroyCanvas()
        {
            Destroy(postCardCanvas.gameObject);
        }
    }
}
