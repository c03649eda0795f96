/*
 * Ring around the ball that plays show and hide animations. It uses an AnimationSequencer when one
 * is assigned and otherwise plays the Animator clip by name. HideRing lets the base class handle
 * the color first and, while colors remain, switches to the last one and shows again. Awake calls
 * Reset, so a ring starts hidden.
 */
using BrunoMikoski.AnimationSequencer;
using UnityEngine;

namespace DralaLio.BallComponent
{
    public class BallRing : Ring
    {
        [SerializeField]
        private string showAnimName = "ShowRing";

        [SerializeField]
        private string hideAnimName = "HideRing";

        [SerializeField]
        private Animator animator;

        [SerializeField]
        private AnimationSequencerController showSequencer;
        
        [SerializeField]
        private AnimationSequencerController hideSequencer;

        /// <summary>
        /// Starts true and is set by every hide path. Only the sequencer branch of ShowRing reads
        /// it or clears it.
        /// </summary>
        bool hidden = true;

        
        private void Awake()
        {
            Reset();
        }

        public override void ShowRing(bool newTarget = false)
        {
            if (showSequencer != null)
            {
                // Replays the show sequence only when coming from hidden or when a new target asks
                // for it, so repeated calls don't restart it.
                if (hidden || newTarget)
                {
                    showSequencer.Play();
                }
                hidden = false;
            }
            else
            {
                // The Animator path replays the show clip on every call, with no hidden check.
                animator.Play(showAnimName);
            }
        }

        public override void HideRing(Color color)
        {
            base.HideRing(color);

            // While other colors remain, switches to the last one and shows again instead of
            // hiding.
            if (avalaibleColors.Count > 0)
            {
                ChangeRingColor(avalaibleColors[avalaibleColors.Count - 1]);
                ShowRing(true);
            }
            else
            {
                if (hideSequencer != null)
                {
                    hideSequencer.Play();
                    hidden = true;

                }
                else
                {
                    animator.Play(hideAnimName);
                    hidden = true;
                }
            }
        }

        public override void Reset()
        {
            if (hideSequencer != null)
            {
                hideSequencer.Play();
                hidden = true;

            }
            else
            {
                animator.Play(hideAnimName);
                hidden = true;
            }
        }
        
    }
}
