/*
 * Shows a trap door's open or closed state by setting the animator's Closed flag and playing the
 * matching sound; SoundPlayer is fetched from this object on first use.
 */
using FMODUnity;
using UnityEngine;

public class TrapDoorClient : MonoBehaviour
{
    public byte Id;

    [SerializeField]
    private Animator animator;

    public EventReference openSound;
    public EventReference closedSound;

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
        set
        {
            _soundPlayer = value;
        }
    }

    public void OnCloseChanged(bool closed)
    {
        animator.SetBool("Closed", closed);
        // Every call plays a sound, even when the state has not changed.
        if(!closed)
        {
            SoundPlayer.PlaySound(openSound.Guid, false);
        }
        else
        {
            SoundPlayer.PlaySound(closedSound.Guid, false);
        }
    }
}
