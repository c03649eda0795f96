/*
 * Shows a game-mode title and description card and drives its reveal, prompt and exit animations.
 * SetDescriptions fills the two texts. Activate hides the optional element in Sumo mode, collapses
 * the card and hides the prompt, then plays the reveal. ShowPressA brings the prompt back from
 * zero scale. Hide stops the prompt sequence and plays the disappear sequence.
 */
using TMPro;
using UnityEngine;

using I2.Loc;
using BrunoMikoski.AnimationSequencer;

namespace DralaLio.UI
{
    public class GameModeDescription : MonoBehaviour
    {
        public GameObject descriptionElements;
        public TextMeshProUGUI gameModeTitle;
        public TextMeshProUGUI gameModeDescriptionText;
        public GameObject pressA;

        public GameObject disableOnSumo;
        
        public AnimationSequencerController onShowPressA;
        public AnimationSequencerController onRevealGameMode;
        public AnimationSequencerController onDisapearGameMode;


        public void SetDescriptions(string gameModeTitle, string gameModeDescription)
        {
            this.gameModeTitle.text = gameModeTitle;
            gameModeDescriptionText.text = gameModeDescription;
        }

        public void Activate()
        {
            if(GameType.Instance.gameModeData.multiplayerGameMode == MultiplayerGameMode.Sumo && disableOnSumo != null)
            {
                disableOnSumo.SetActive(false);
            }

            // Starting from zero scale lets the reveal sequence grow the card from nothing.
            // ShowPressA does the same for the prompt.
            descriptionElements.transform.localScale = Vector3.zero;
            pressA.SetActive(false);
            onRevealGameMode.Play();
        }

        public void ShowPressA()
        {
            pressA.SetActive(true);
            pressA.transform.localScale = Vector3.zero;
            onShowPressA.Play();
        }

        public void Hide()
        {
            // The prompt's sequence is stopped first so it does not keep animating while the card
            // disappears.
            onShowPressA.Kill(false);
            onDisapearGameMode.Play();
        }
    }
}
