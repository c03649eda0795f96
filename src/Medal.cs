/*
 * Sets one medal image from a rank and plays its reveal sequence.
 */
using BrunoMikoski.AnimationSequencer;
using UnityEngine;
using UnityEngine.UI;

public class Medal : MonoBehaviour
{
    public Image medal;
    public Sprite bronzeMedal;
    public Sprite silverMedal;
    public Sprite goldMedal;
    public Sprite emptyMedal;
    public AnimationSequencerController reveal;
    /// <summary>
    /// Rank 0 is gold, 1 is silver, 2 is bronze, and 3 or more is empty. A negative rank leaves the
    /// current sprite unchanged.
    /// </summary>
    public void SetMedal(int rank)
    {
        if (rank == 0)
        {
            medal.sprite = goldMedal;
        }
        else if (rank == 1)
        {
            medal.sprite = silverMedal;
        }
        else if (rank == 2)
        {
            medal.sprite = bronzeMedal;
        }else if (rank >= 3)
        {
            SetEmpty();
        }
    }

    public void SetEmpty()
    {
        medal.sprite = emptyMedal;
    }

    public void PlayReveal()
    {
        reveal.Play();
    }
}
