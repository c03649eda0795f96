/*
 * Represents one floor tile: it records its position at Start, shakes with a blinking pulse that
 * speeds up, plays a fall animation, and on Reset returns to its recorded position, reactivates,
 * and stops its shake and fall animations.
 */
using System.Collections;
using BrunoMikoski.AnimationSequencer;
using UnityEngine;
using UnityEngine.Assertions;

public class FloorTileClient : MonoBehaviour
{
    public byte Id;
    private Vector3 originalPos;

    public AnimationSequencerController shakeAnimation;
    public AnimationSequencerController fallAnimation;
    public AnimationSequencerController blinkSequence;

    public Coroutine blinkCoroutine;

    public void Start()
    {
        originalPos = transform.position;
    }

    public void Reset()
    {
        // Reset depends on originalPos from Start. Called before Start, it moves the tile to the
        // world origin.
        transform.position = originalPos;
        gameObject.SetActive(true);
        shakeAnimation.Kill(false);
        fallAnimation.Kill(false);
        if (blinkCoroutine != null)
        {
            StopCoroutine(blinkCoroutine);
        }
    }
    
    public void StartShaking()
    {
        if (shakeAnimation != null)
        {
            shakeAnimation.Play();
            // The pulse counts down from 3 seconds.
            blinkCoroutine = StartCoroutine(PulseCoroutine(3f));
        }
    }

    public void Fall()
    {
        if (fallAnimation != null)
        {
            fallAnimation.Play();
        }
    }

    IEnumerator PulseCoroutine(float time)
    {
        AnimationStepBase step = default;
        float wait = default;
        blinkSequence.Play();
        blinkSequence.TryGetStepWithName("Delay", out step);
        // The pulse is only written inside the DOTween branch. Traced from time 3: waits of 0.4 at
        // 3, 2.6, 2.2; 0.3 at 1.8; then 0.2 from 1.5 downward. Below 0.75 the last value, 0.2,
        // carries on until time reaches -2.
        while (time > -2f)
        {
            if (step is DOTweenAnimationStep dotweenAnim)
            {
                if (time > 2f)
                {
                    wait = 0.4f;
                }
                else if (time > 1.5f)
                {
                    wait = 0.3f;
                }
                else if (time > 0.75f)
                {
                    wait = 0.2f;
                }
               
                // Setting the "Delay" step to the wait keeps each blink in step with the
                // coroutine's interval.
                dotweenAnim.Duration = wait;
            }
           
            blinkSequence.Play();

            yield return new WaitForSeconds(wait);
            time -=wait;
        }
        blinkCoroutine = null;
    }
}
