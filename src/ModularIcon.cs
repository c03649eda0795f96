/*
 * Swaps the background and face sprites of a two-layer UI icon and plays its assigned kill
 * animation sequence on request.
 */
using BrunoMikoski.AnimationSequencer;
using UnityEngine;
using UnityEngine.UI;

public class ModularIcon : MonoBehaviour
{
  [SerializeField] private Image bgImage;
  [SerializeField] private Image faceImage;

  public AnimationSequencerController onKillSequencer;

  public void ChangeBg(Sprite newBg)
  {
    bgImage.sprite = newBg;
  }

  public void ChangeFace(Sprite newFace)
  {
    faceImage.sprite = newFace;
  }

  // play the on kill sequence
  public void PlayOnKillSequence()
  {
    onKillSequencer.Play();
  }
}
