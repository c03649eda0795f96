using System.Collections;
using BrunoMikoski.AnimationSequencer;
using UnityEngine;

namespace DralaLio.UI
{
    public class KickButton : MonoBehaviour
    {
        public AnimationSequencerController showKickButtonSequencer;
        public AnimationSequencerController hideKickButtonSequencer;

        /// <summary>
        /// Tracks the visible state, so each sequencer plays only once per show or hide.
        /// </summary>
        public bool hidden = true;
        public Coroutine delayBeforeHidding;
        public float delay;
        
        /// <summary>
        /// Shows the button at once and cancels any pending delayed hide, so the button stays up
        /// when it is shown again during the delay.
        /// </summary>
        public void ShowKickButton()
        {
            if (delayBeforeHidding != null)
            {
                StopCoroutine(delayBeforeHidding);
            }
            if (hidden)
            {
                showKickButtonSequencer.Play();
                hidden = false;
            }
        }

        public void HideKickButton()
        {
            if (!hidden)
            {
                if (delayBeforeHidding != null)
                {
                    StopCoroutine(delayBeforeHidding);
                }
                // Unity refuses to start a coroutine on an inactive object, so the hide is skipped
                // then and the button keeps its shown state.
                if(gameObject.activeSelf)
                    delayBeforeHidding = StartCoroutine(DelayHidding());
            }
        }

        public IEnumerator DelayHidding()
        {
            yield return new WaitForSeconds(delay);
            hideKickButtonSequencer.Play();
            hidden = true;
            // Clearing the handle marks that no hide is pending any more.
            delayBeforeHidding = null;
        }
    }
}
