/*
 * Tracks whether a hole is blocked, with shieldActive as the state, and plays the block or unblock
 * animation only when that state changes. Init shows the shield to match the current state and,
 * when the game mode uses hole indicators, animates to the requested state; otherwise it hides
 * both visuals.
 */
using BrunoMikoski.AnimationSequencer;
using System.Collections;
using UnityEngine;

public class HoleSignaler : MonoBehaviour
{
    [SerializeField]
    public bool shieldActive = true;
    public bool blockActive;

    [SerializeField]
    private GameObject shield;

    [SerializeField]
    private GameObject highlightHolder;

    [SerializeField]
    private AnimationSequencerController blockAnimation;
    [SerializeField]
    private AnimationSequencerController unblockAnimation;

    private void Start()
    {
    }

    public void Init(bool block = true)
    {
        shield.SetActive(shieldActive);
        highlightHolder.SetActive(shieldActive);
        if (SingletonMB<GameType>.Instance.gameModeData.useHoleIndicator) ToggleBlock(block);
        else 
        {
            highlightHolder.gameObject.SetActive(false);
            shield.gameObject.SetActive(false);
        }
    }

    IEnumerator Toggler()
    {
        while (true)
        {
            yield return new WaitForSeconds(6f);
            ToggleBlock();
        }
    }

    [ContextMenu("Toggle")]
    public void ToggleBlock()
    {
        // Inverts shieldActive, the state ToggleBlock(bool) compares against.
        ToggleBlock(!shieldActive);
    }

    public void ToggleBlock(bool block)
    {
        // Repeated requests do nothing; since shieldActive starts true, Init(false) plays the
        // unblock animation.
        if (shieldActive == block)
        {
            Debug.Log("hole was already in state");
            return;
        }
        if (block)
        {
            blockAnimation.Play();
        }
        else
        {
            unblockAnimation.Play();
        }
        shieldActive = block;
    }
}
