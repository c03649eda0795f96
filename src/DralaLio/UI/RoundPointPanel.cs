/*
 * Marks one round point: the filled image shows once, when the point is gained, and the unfilled
 * image uses the same color at 0.8 alpha.
 */
using BrunoMikoski.AnimationSequencer;
using UnityEngine;
using UnityEngine.UI;

namespace DralaLio.UI
{
    public class RoundPointPanel : MonoBehaviour
    {
        [SerializeField]
        Image pointUnFill;
        [SerializeField]
        Image pointFilled;

        public AnimationSequencerController onGainPointSequencer;

        public bool activated;

        public void Initialized(Color color)
        {
            pointFilled.color = color;

            color.a = 0.8f;
            pointUnFill.color = color;
        }

        public void PlaySpawnAnim()
        {
            pointFilled.gameObject.SetActive(true);

            // The filled image ends up hidden.
            pointFilled.gameObject.SetActive(false);
        }

        public void PlayOnGainedPoint()
        {
            // The activated flag makes the gain effect play only once per panel.
            if(activated) return;

            pointFilled.gameObject.SetActive(true);

            onGainPointSequencer.Play();

            activated = true;
        }
    }
}
