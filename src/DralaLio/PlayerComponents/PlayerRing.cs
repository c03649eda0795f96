/*
 * Ring for one player. Init stores the player's ring color and resets the ring to hidden. ShowRing
 * plays the show animation only when the ring is hidden or a new target is given. HideRing lets
 * the base class handle the color, then falls back to the last entry left in avalaibleColors and
 * shows the ring again, or hides the ring when no entries are left.
 */
using BrunoMikoski.AnimationSequencer;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace DralaLio.PlayerComponents
{
    public class PlayerRing : Ring
    {
        private bool hidden = true;
        private Color color;
        
        [SerializeField] private Image largeRing;
        [SerializeField] private AnimationSequencerController showSequencer;
        [SerializeField] private AnimationSequencerController hideSequencer;

        public void Init(PlayerItemClient playerItem)
        {
            this.color = playerItem.Player.SetupData.colorPalette.ringColor;
            Reset();
        }
        public override void ShowRing(bool newTarget = false)
        {
            // The non-short-circuit | always evaluates both flags. Either one being true replays
            // the show animation.
            if (hidden | newTarget)
            {
                showSequencer.Play();
                //animation appear
            }
            hidden = false;
        }

        public override void HideRing(Color color)
        {
            base.HideRing(color);
            if (avalaibleColors.Count > 0)
            {
                // The most recently added color that is still in the list becomes the large ring's
                // color.
                ChangeRingColor(avalaibleColors[avalaibleColors.Count - 1]);
                showSequencer.Play();
            }
            else
            {
                hideSequencer.Play();
                hidden = true;
            }
        }

        public override void Reset()
        {
            ring.color = color;
            // The hide sequencer is checked for null because Reset can run before it is assigned,
            // or without one.
            if (hideSequencer != null)
            {
                hideSequencer.Play();
            }

            hidden = true;
        }

        public override void ChangeRingColor(Color newColor)
        {
            if (largeRing != null)
            {
                largeRing.color = newColor;
            }

            // Each color is recorded only once, so changing to an existing color only retints the
            // large ring.
            if (!avalaibleColors.Contains(newColor))
            {
                avalaibleColors.Add(newColor);
            }
        }
    }
}
