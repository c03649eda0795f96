/*
 * Shows a button's pressed state through an Animator bool and plays the activation sound on every
 * call with pressed true. The SoundPlayer is fetched from the same GameObject on first use unless
 * one is assigned.
 */
using FMODUnity;
using UnityEngine;

public class ButtonControllerClient : MonoBehaviour
{
    public byte Id;
    [SerializeField] private Animator animator;
    private string pressedAnim = "Pressed";

    public EventReference activatedSound;
    private SoundPlayer _soundPlayer;
    
    public SoundPlayer SoundPlayer
    {
        get
        {
            if (_soundPlayer == null)
            {
                _soundPlayer = GetComponent<SoundPlayer>();
            }
            return _soundPlayer;
        }
        set { _soundPlayer = value; }
    }

    public void UpdateState(bool pressed)
    {
        animator.SetBool(pressedAnim, pressed);
        // The sound plays on each true call, including repeats, not only when the state changes.
        if (pressed)
        {
            SoundPlayer.PlaySound(activatedSound.Guid);
        }
    }
}
