/*
 * Displays one game mode in a vote screen and animates how it responds to votes and to being
 * chosen. Initialize stores the mode and its id and sets the title both as plain text and as a
 * localization term. Animate gives a small punch for each counted vote. AnimateColor flashes the
 * background in a color and fades it out. Select stops both of those tweens and leaves the
 * background fully opaque in the chosen color. The two tween fields are shared between these
 * methods, so each method kills the earlier tween before starting or overriding it.
 */
using BrunoMikoski.AnimationSequencer;
using DG.Tweening;
using I2.Loc;
using MoreMountains.Tools;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace DralaLio.UI
{
    public class GameModeVoteOption : MonoBehaviour
    {
        public Image backgroundColor;
        public TextMeshProUGUI gameModeTitle;
        public Localize gameModeTitleLoc;
        public HorizontalLayoutGroup voteHolder;

        public MultiplayerModeData mode;
        public Animator buttonPressedAnimator;
        public float punchScale = 0.3f;
        public float punchScaleDuration = 0.3f;

        public float punchScaleCountVote = 0.1f;
        public float punchScaleCountVoteDuration = 0.1f;

        public float punchScaleReceiveVote = 0.15f;
        public float punchScaleReceiveVoteDuration = 0.15f;

        public float colorFadeDuration = 0.3f;

        public int modeId;

        /// <summary>
        /// Punch tween from Animate. It is replaced on each call and killed by Select.
        /// </summary>
        public Tween voteTween;
        /// <summary>
        /// Fade tween from AnimateColor. It is replaced on each call and killed by Select.
        /// </summary>
        public Tween colorTween;

        public  AnimationSequencerController onRevealGameMode;
        public  AnimationSequencerController onModeSelected;
        public AnimationSequencerController onPlayerVote;
        public AnimationSequencerController onGameModeAnimateColor;


        public void Initialize(MultiplayerModeData mode, int modeId)
        {
            this.mode = mode;
            gameModeTitle.text = mode.displayName;
            gameModeTitleLoc.SetTerm(mode.displayName);
            this.modeId = modeId;
        }

        public void Hide()
        {
            transform.localScale = Vector3.zero;
        }

        public void Select(Color color)
        {
            // Only a playing tween is killed here, whereas Animate and AnimateColor kill any
            // active one.
            if(voteTween != null && voteTween.IsPlaying())
            {
                voteTween.Kill();
                voteTween = null;
            }

            if (colorTween != null && colorTween.IsPlaying())
            {
                colorTween.Kill();
                colorTween = null;
            }

            backgroundColor.gameObject.SetActive(true);
            // The caller's alpha is overridden so the selected background is always fully opaque.
            color.a = 1;
            backgroundColor.color = color;
            onModeSelected.Play();
        }


        public void ReceiveVoteTween()
        {
            // Scale and rotation are reset so the vote sequence starts from the rest pose even if
            // a punch was cut short.
            transform.localScale = Vector3.one;
            transform.localRotation = Quaternion.identity;
            onPlayerVote.Play();
        }


        [ContextMenu("Animate")]
        public void Animate()
        {
            if(voteTween != null && voteTween.IsActive())
            {
                voteTween.Kill();
                voteTween = null;
            }

            // With the defaults, the scale is punched by 0.1 on each axis over 0.1 s and then
            // returns to where it began.
            voteTween = transform.DOPunchScale(Vector3.one * punchScaleCountVote, punchScaleCountVoteDuration);
        }

        public void AnimateColor(Color color)
        {
            if(colorTween != null && colorTween.IsActive())
            {
                colorTween.Kill();
                colorTween = null;
            }

            backgroundColor.gameObject.SetActive(true);
            backgroundColor.color = color;
            // Both the title and the option are reset to full size, so a flash starts cleanly even
            // after an interrupted animation.
            gameModeTitle.transform.localScale = Vector3.one;
            transform.localScale = Vector3.one;

            // Only the alpha is tweened, to 0, so the given color shows at once and vanishes over
            // colorFadeDuration (0.3 s by default).
            colorTween = backgroundColor.DOFade(0, colorFadeDuration);
            onGameModeAnimateColor.Play();
        }


        public void Reveal()
        {
            onRevealGameMode.Play();
        }
    }
}
