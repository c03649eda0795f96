/*
 * Starts a coroutine in Start that runs once per frame until the elapsed time reaches duration,
 * computing progress from 0 to about 1.
 */
using System.Collections;
using UnityEngine;

namespace DralaLio.CameraComponents
{
    public class PostProcessTransition : MonoBehaviour
    {
        public float duration;
        void Start()
        {
            StartCoroutine(Transition());
        }

        public IEnumerator Transition()
        {
            float elapsed = 0f;
            // With a duration of 0 or less, the loop never runs and the coroutine ends at once.
            while (elapsed < duration)
            {
                elapsed += Time.deltaTime;
                float progress = elapsed / duration;
                yield return null;
            }
        }
    }
}
