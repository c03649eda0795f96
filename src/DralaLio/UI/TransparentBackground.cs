/*
 * Shows a "press A" prompt by activating it at zero scale and then playing its show sequence.
 */
using BrunoMikoski.AnimationSequencer;
using UnityEngine;

namespace DralaLio.UI
{
    public class TransparentBackground : MonoBehaviour
    {
        public GameObject pressA;
        public AnimationSequencerController onShowPressA;

        public void ShowPressA()
        {
            pressA.SetActive(true);
            pressA.transform.localScale = Vector3.zero;
            onShowPressA.Play();
        }

        public void HidePressA()
        {
            pressA.SetActive(false);
        }
    }
}
