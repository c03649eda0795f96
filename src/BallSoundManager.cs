/*
 * Adds explosion and looping countdown sounds to the shared ball sounds, playing them through the
 * inherited sound player and stopping the countdown loop whenever the component is disabled.
 */
using FMODUnity;

public class BallSoundManager : SoundManager
{
    [EventRef]
    public string explosionSoundEvent = "";
    [EventRef]
    public string countdownSoundEvent = "";

    protected override void OnDisable()
    {
        base.OnDisable();
        
        StopContiniousCountdownSound();
    }

    public void PlayContiniousCountdownSound()
    {
        // Returns early so a second countdown loop is not started while one already plays.
        if (soundPlayer.IsContiniusSoundPlaying(countdownSoundEvent))
        {
            return;
        }

        soundPlayer.PlayContiniousSound(countdownSoundEvent);
    }

    public void StopContiniousCountdownSound()
    {
        soundPlayer.StopContiniousSound(countdownSoundEvent);
    }

    public void PlayExplosionSound()
    {
        soundPlayer.PlaySound(explosionSoundEvent);
    }
}
