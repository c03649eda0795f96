/*
 * Reveals up to three medals in turn from the digits of result. It waits delayBeforeShowingMedals
 * first and delayBetweenMedals before each later slot. Reveal and Validate play separate
 * sequences, and Validate is also triggered during the medal run. StartShowMedals starts a
 * coroutine, so the object must be active.
 */
using System.Collections;
using System.Collections.Generic;
using BrunoMikoski.AnimationSequencer;
using UnityEngine;

public class MedalHolder : MonoBehaviour
{
    public float delayBeforeShowingMedals;
    public float delayBetweenMedals;
    public Medal firstMedal;
    public Medal secondMedal;
    public Medal thirdMedal;
    public string result;
    
    public AnimationSequencerController reveal;
    
    public AnimationSequencerController validate;
    
    public void Reveal()
    {
        reveal.Play();
    }

    public void Validate()
    {
        validate.Play();
    }
    public void StartShowMedals()
    {
        StartCoroutine(ShowMedals());
    }

    /// <summary>
    /// result holds one digit per difficulty reached (Easy, Medium, Bozo), e.g. "021" reveals gold,
    /// then bronze, then silver; a shorter result reveals only its own slots.
    /// </summary>
    public IEnumerator ShowMedals()
    {
        yield return new WaitForSeconds(delayBeforeShowingMedals);
        // The first digit is read without a length check, so result needs at least one character.
        // A non-digit character skips the slot silently.
        if (int.TryParse(result.Substring(0, 1), out var rank))
        {
            // A first digit of 3 or more reveals nothing and, unlike later slots, does not call
            // Validate.
            if (rank < 3)
            {
                firstMedal.SetMedal(rank);
                firstMedal.PlayReveal();
            }
        }

        // The wait happens only when the slot holds a digit: "0x1" shows gold, skips the second
        // slot without waiting, then waits once and shows silver.
        if (result.Length > 1 && int.TryParse(result.Substring(1, 1), out rank))
        {
            yield return new WaitForSeconds(delayBetweenMedals);
            if (rank < 3)
            {
                secondMedal.SetMedal(rank);
                secondMedal.PlayReveal();
            }
            else
            {
                // Runs once per later digit of 3 or more, so "033" shows gold and then plays
                // Validate twice, each after a delay.
                Validate();
            }
        }

        if (result.Length > 2 && int.TryParse(result.Substring(2, 1), out rank))
        {
            yield return new WaitForSeconds(delayBetweenMedals);
            if (rank < 3)
            {
                thirdMedal.SetMedal(rank);
                thirdMedal.PlayReveal();
            }
            else
            {
                Validate();
            }
        }
    }
}
