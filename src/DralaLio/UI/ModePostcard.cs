/*
 * Drives one game-mode postcard: a front face with the mode's illustration and, in single player,
 * bronze, silver and gold medals, plus a settings face that is reached through flip sequencers.
 * Medals and settings are read from and written to PlayerPrefs. The tutorial and target-indicator
 * toggles are stored as 1 for on and 2 for off, so 0 means the key was never written. The left and
 * right triggers step the max score through 6 to 30 with wraparound, but only while the options
 * are visible and the max score button is selected. CanPlayAnim lets callers avoid starting a flip
 * while another one is still running.
 */
using BrunoMikoski.AnimationSequencer;
using FMODUnity;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace DralaLio.UI
{
    public class ModePostcard : MonoBehaviour
    {
        public Image gameModeIllustration;
        public MultiplayerGameMode gameMode;
        public Image postCardBackGround;

        //game mode settings

        public Toggle playTutorialToggle;
        public Toggle targetIndicator;
        public TextMeshProUGUI scoreUI;

        public GameObject options;
        public GameObject bot;
        public GameObject maxScore;

        public Button maxScoreButton;
        public Text maxScoreText;

        public AnimationSequencerController arrowLeftMaxScore;
        public AnimationSequencerController arrowRightMaxScore;

        
        public bool isSinglePlayer;

        //medals

        public Medal bronzeMedal;
        public Medal silverMedal;
        public Medal goldMedal;
        public GameObject medalHolder;

        // sequencer

        public AnimationSequencerController hideSequence;

        public AnimationSequencerController flipToSettings;
        public AnimationSequencerController flipToImage;

        public EventReference flipPostcard;

        public void Start()
        {
            // Multiplayer cards start with their medals hidden; ShowMedals later sets their
            // visibility from isSinglePlayer.
            if(!isSinglePlayer && medalHolder != null)
            {
                medalHolder.SetActive(false);
            }
        }

        public void SetIllustration(Sprite illu)
        {
            gameModeIllustration.sprite = illu;
        }

        public void SetGameMode(MultiplayerGameMode mode)
        {
            gameMode = mode;

            // An assigned bronzeMedal is taken to mean the card has medals, and UpdateMedals then
            // also uses silverMedal and goldMedal.
            if (bronzeMedal != null)
            {
                UpdateMedals();
            }
        }

        /// <summary>
        /// Reads a string stored under the mode's name and uses its first three characters as
        /// digits for bronze, silver and gold. For example, "120" gives bronze 1, silver 2 and gold
        /// 0. A character that is not a digit empties that medal, and a stored string shorter than
        /// three characters makes Substring throw.
        /// </summary>
        public void UpdateMedals()
        {
            string medals = PlayerPrefs.GetString(gameMode.ToString());
            // PlayerPrefs.GetString returns "" for a missing key, so a mode that was never saved
            // shows level 3 on all three medals.
            if (medals == "")
            {
                medals = "333";
            }

            int val = 3;

            if (int.TryParse(medals.Substring(0, 1), out val))
            {
                bronzeMedal.SetMedal(val);
            }
            else
            {
                bronzeMedal.SetEmpty();
            }

            if (int.TryParse(medals.Substring(1, 1), out val))
            {
                silverMedal.SetMedal(val);
            }
            else
            {
                silverMedal.SetEmpty();
            }

            if (int.TryParse(medals.Substring(2, 1), out val))
            {
                goldMedal.SetMedal(val);
            }
            else
            {
                goldMedal.SetEmpty();
            }
        }


        public bool CanPlayAnim()
        {
            // Any one of the three sequencers still playing blocks a new animation.
            if (hideSequence.IsPlaying || flipToSettings.IsPlaying || flipToImage.IsPlaying)
            {
                return false;
            }
            return true;
        }

        public void HideMedals()
        {
            medalHolder.SetActive(false);
        }

        public void ShowMedals()
        {
            medalHolder.SetActive(isSinglePlayer);
        }

        public void Hide()
        {
            hideSequence.Play();
        }

        public void LeftTrigger()
        {
            // Only acts when the settings face is open and the max score button has UI focus.
            if (!options.activeSelf || !(EventSystem.current.currentSelectedGameObject == maxScoreButton.gameObject))
            {
                return;
            }

            arrowLeftMaxScore.Play();

            int scoreValue = PlayerPrefs.GetInt("MaxScore");

            scoreValue--;

            // Wraps downward: 6 becomes 5, which becomes 30. An unset key (0) also becomes 30.
            if (scoreValue < 6)
            {
                scoreValue = 30;
            }

            UpdateMaxScoreValue(scoreValue);
        }

        public void RightTrigger()
        {
            if (!options.activeSelf || !(EventSystem.current.currentSelectedGameObject == maxScoreButton.gameObject))
            {
                return;
            }

            arrowRightMaxScore.Play();

            // use player prefs

            int scoreValue = PlayerPrefs.GetInt("MaxScore");

            scoreValue++;

            // Wraps upward: 30 becomes 31, which becomes 6.
            if (scoreValue > 30)
            {
                scoreValue = 6;
            }

            UpdateMaxScoreValue(scoreValue);
        }

        public void UpdateBotLvlText(BotLevel lvl)
        {
        }

        public void FlipToSettings()
        {
            flipToSettings.Play();
        }

        public void FlipToImage()
        {
            flipToImage.Play();
        }

        /// <summary>
        /// Loads the stored settings into the settings face. A PlayTutorial value of 0 leaves the
        /// toggle as it was. A TargetIndicator value of 0 or 1 switches that toggle on.
        /// </summary>
        public void SetModeSettings()
        {
            int playTutorialInt = PlayerPrefs.GetInt("PlayTutorial");

            if(playTutorialInt== 2)
            {
                playTutorialToggle.isOn= false;
            }
            else if (playTutorialInt == 1)
            {
                playTutorialToggle.isOn = true;
            }

            int targetIndicatorInt = PlayerPrefs.GetInt("TargetIndicator");

            // default true
            if (targetIndicatorInt == 2)
            {
                targetIndicator.isOn = false;
            }
            else if(targetIndicatorInt == 1 || targetIndicatorInt == 0)
            {
                targetIndicator.isOn = true;
            }

            // The bot row is hidden in both branches; only the max score row depends on the mode.
            if (isSinglePlayer)
            {
                maxScore.SetActive(false);
                bot.SetActive(false);
                
            }
            else
            {
                maxScore.SetActive(true);
                bot.SetActive(false);
                
                int maxScoreInt = PlayerPrefs.GetInt("MaxScore");
                // An unset (0) or out-of-range max score is replaced by 15 and saved, so the
                // triggers then start from a valid value.
                if (maxScoreInt < 6)
                {
                    PlayerPrefs.SetInt("MaxScore", 15);
                    maxScoreInt = 15;
                }

                maxScoreText.text = maxScoreInt.ToString();
            }

            EventSystem eventsystem = EventSystem.current;
            // EventSystem ignores a request to select the object that is already selected, so
            // clearing the selection first makes the tutorial toggle receive a fresh selection for
            // controller navigation.
            eventsystem.SetSelectedGameObject(null);
            eventsystem.SetSelectedGameObject(playTutorialToggle.gameObject);
            playTutorialToggle.Select();
        }

        public void UnsetModeSettings()
        {
            EventSystem eventsystem = EventSystem.current;
            eventsystem.SetSelectedGameObject(null);
            eventsystem.SetSelectedGameObject(null);
        }

        /// <summary>
        /// Writes 2 for off and 1 for on, never 0, which keeps 0 free to mean "never set" for
        /// SetModeSettings.
        /// </summary>
        public void TooglePlayTutorial()
        {
            if (!playTutorialToggle.isOn)
            {
                PlayerPrefs.SetInt("PlayTutorial", 2);


                Debug.Log("Play tutorial : " + PlayerPrefs.GetInt("PlayTutorial").ToString());


            }else if (playTutorialToggle.isOn)
            {
                PlayerPrefs.SetInt("PlayTutorial", 1);

                Debug.Log("Play tutorial : " + PlayerPrefs.GetInt("PlayTutorial").ToString());


            }
        }

        public void ToogleTargetIndicator()
        {
            if (!targetIndicator.isOn)
            {
                PlayerPrefs.SetInt("TargetIndicator", 2);


                Debug.Log("target Indicator : " + PlayerPrefs.GetInt("TargetIndicator").ToString());
                

            }
            else if (targetIndicator.isOn)
            {
                PlayerPrefs.SetInt("TargetIndicator", 1);

                Debug.Log("target Indicator : " + PlayerPrefs.GetInt("TargetIndicator").ToString());
            }
        }

        /// <summary>
        /// The score is truncated to int when saved, while the label shows the float's own
        /// ToString, so 15 shows as "15".
        /// </summary>
        public void UpdateMaxScoreValue(float score)
        {
            maxScoreText.text = score.ToString();

            PlayerPrefs.SetInt("MaxScore", (int)score);
        }

        private void PlaySound(string path)
        {
            SingletonMB<SoundManagerDralaLio>.Instance.soundPlayer.PlaySound(path, false);
        }

        public void PlayFlipSound()
        {
            // Passes the EventReference's string form as the sound path to the shared sound
            // manager.
            PlaySound(flipPostcard.ToString());

        }
    }
}
