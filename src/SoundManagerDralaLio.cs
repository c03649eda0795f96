using FMODUnity;
using UnityEngine;

/// <summary>
/// The game-wide sound player (UI, HUD) and the music mute, a global FMOD parameter.
/// </summary>
public class SoundManagerDralaLio : SingletonMB<SoundManagerDralaLio>
{
    public SoundPlayer soundPlayer;
    [SerializeField] private string musicMuteParameter = "Music Mute";

    protected override void Initialize()
    {
        if (soundPlayer == null)
        {
            soundPlayer = GetComponent<SoundPlayer>();
        }
        // The pause menu keeps its mute toggles in PlayerPrefs (2 = muted); they hold from the start.
        MuteMusic(PlayerPrefs.GetInt("MusicEnable") == 2);
        soundPlayer.mute = PlayerPrefs.GetInt("SFXEnable") == 2;
    }

    public void MuteMusic(bool mute)
    {
        RuntimeManager.StudioSystem.setParameterByName(musicMuteParameter, mute ? 1f : 0f);
    }
}
