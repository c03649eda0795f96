using System.Collections;
using BrunoMikoski.AnimationSequencer;
using UnityEngine;

namespace DralaLio.RandomRules
{
    /// <summary>
    /// The LED screen's announcement of a random rule: plays its sequencer and lasts at least
    /// displayDuration seconds.
    /// </summary>
    public class RandomRulePresentation : MonoBehaviour
    {
        [SerializeField] private AnimationSequencerController sequencer;
        [SerializeField] private float displayDuration = 3f;

        public IEnumerator DisplayCoroutine()
        {
            if (sequencer != null)
            {
                sequencer.Play();
            }

            yield return new WaitForSeconds(displayDuration);

            while (sequencer != null && sequencer.IsPlaying)
            {
                yield return null;
            }
        }
    }
}
