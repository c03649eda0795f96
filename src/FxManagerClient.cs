/*
 * Plays gameplay visual and audio effects at world positions. The position-taking methods spawn
 * prefab copies with Instantiate, play inspector-chosen FMOD event paths through a SoundPlayer at
 * that point, or do both. The remaining methods pass an event name or a pause flag straight to the
 * same SoundPlayer.
 */
using FMODUnity;
using UnityEngine;

public class FxManagerClient : SingletonMB<FxManagerClient>
{
    /// <summary>
    /// Must be assigned in the inspector, because every sound method below calls it without a null
    /// check.
    /// </summary>
    [SerializeField]
    private SoundPlayer soundPlayer;


    [Header("Player")]
    [SerializeField]
    private GameObject SpawnEffect;
    [SerializeField]
    [EventRef]
    private string kickReleasedSoundEvent = "";
    [SerializeField]
    private ParticleSystem interKickFx;
    [SerializeField]
    [EventRef]
    private string interKickSoundEvent = "";

    [Header("TimerExploseBall")]
    [SerializeField]
    [EventRef]
    private string ExplosionSoundEvent = "";
    [SerializeField]
    private GameObject ExplosionEffect;

    [Header("SpikeBall")]
    [SerializeField]
    [EventRef]
    private string spikeKillSoundEvent = "";

    [Header("Sumo Mode")]
    [SerializeField]
    private GameObject splahEffect;

    public void PlayPlayerSpawnFx(Vector3 position)
    {
        Instantiate(SpawnEffect, position, Quaternion.identity);
    }

    public void KickShootEffect(Vector3 position)
    {
        soundPlayer.PlaySound(kickReleasedSoundEvent, position);
    }
    public void InterkickEffect(Vector3 position)
    {
        // Copies the particle prefab and starts it explicitly; Destroy then removes the whole
        // copied GameObject after two seconds, so longer particles are cut off.
        ParticleSystem interkick = Instantiate(interKickFx, position, Quaternion.identity);
        interkick.Play();
        Destroy(interkick.gameObject, 2f);
        soundPlayer.PlaySound(interKickSoundEvent, position);

    }
    public void TimerExploseBall_Explosion(Vector3 position)
    {
        soundPlayer.PlaySound(ExplosionSoundEvent, position);
        Instantiate(ExplosionEffect, position, Quaternion.identity);
    }
    public void SpikePlayerKillEvent(Vector3 position)
    {
        soundPlayer.PlaySound(spikeKillSoundEvent, position);
        Instantiate(SpawnEffect, position, Quaternion.identity);
    }
    public void Sumo_PlayPlayerFallFx(Vector3 position)
    {
        Instantiate(splahEffect, position, Quaternion.identity);
    }

    /// <summary>
    /// Sends only the event name, without the position the effect methods above pass.
    /// </summary>
    public void PlaySound(string soundEvent)
    {
        soundPlayer.PlaySound(soundEvent, false);
    }

    public void PlayTimer(string soundEvent)
    {
        soundPlayer.PlayTimer(soundEvent, false);
    }

    public void PauseTimer(bool value)
    {
        soundPlayer.PauseTimer(value);
    }

}
