/*
 * Drives a ball's sounds through a SoundPlayer: looping burn and rolling sounds and one-shot
 * impacts, some carrying an FMOD parameter value such as impact force. Awake finds the
 * ComponentManagerClient on the root and links events to parameter ids; OnEnable then subscribes
 * handlers to that manager's properties, so Awake's lookup must succeed first. OnDisable
 * unsubscribes, stops the named loops and every looping sound on the player. Subclasses override
 * Awake and handlers to add parameters or sounds.
 */
using FMOD.Studio;
using FMODUnity;
using UnityEngine;

public class SoundManager : MonoBehaviour
{
    [SerializeField] protected SoundPlayer soundPlayer;

    [EventRef]
    public string burningBallSoundEvent = "";
    [EventRef] 
    public string impactBallSoundEvent = "";
    /// <summary>
    /// Parameter names like this one are resolved in Awake into the id fields below.
    /// </summary>
    public string impactForceBallName = "";
    [EventRef]
    public string impactInvincibleSoundEvent = "";
    [EventRef]
    public string impactWallSoundEvent = "";
    public string impactForceWallName = "";
    public string isDeployWallCollisionName = "";
    [EventRef]
    public string playerTakingImpactSoundEvent = "";
    
    [EventRef]
    public string ballRollingSoundEvent = "";
    public string ballSpeedName = "";
    public string isDeployName = "";
    public string currentSpeedName = "";


    protected ComponentManagerClient componentManager;
    /// <summary>
    /// Ids filled by ref in LinkEventWithParameter and passed back by ref when playing.
    /// </summary>
    protected PARAMETER_ID impactForceBallId;
    protected PARAMETER_ID impactForceWallId;
    protected PARAMETER_ID isDeployWallCollisionId;
    protected PARAMETER_ID ballSpeedId;
    protected PARAMETER_ID isDeployId;
    protected PARAMETER_ID currentSpeedId;

    protected virtual void Awake()
    {
        componentManager = transform.root.GetComponent<ComponentManagerClient>();
        
        // The rolling sound links two parameters, speed then deploy; wall and ball impacts link
        // one force parameter each.
        soundPlayer.LinkEventWithParameter(ballRollingSoundEvent, currentSpeedName, ref currentSpeedId, isDeployName, ref isDeployId);
        soundPlayer.LinkEventWithParameter(impactWallSoundEvent, impactForceWallName, ref impactForceWallId);
        soundPlayer.LinkEventWithParameter(impactBallSoundEvent, impactForceBallName, ref impactForceBallId);
    }

    protected virtual void OnEnable()
    {
        // Each handler is registered with this component as owner, which lets OnDisable remove
        // them through RemoveEvent(this).
        componentManager.Property_Burn.AddEvent(OnBurnChanged, this, true);
        componentManager.Property_WallCollision.AddEvent(OnWallCollision, this, true);
        componentManager.Property_BallCollision.AddEvent(OnBallCollision, this, true);
        componentManager.Property_InvincibleImpact.AddEvent(OnInvincibleImpact, this, true);
        componentManager.Property_TakeImpact.AddEvent(OnTakeImpact, this, true);
        
    }
    

    protected virtual void OnDisable()
    {
        componentManager.Property_Burn.RemoveEvent(this);
        componentManager.Property_WallCollision.RemoveEvent(this);
        componentManager.Property_BallCollision.RemoveEvent(this);
        componentManager.Property_InvincibleImpact.RemoveEvent(this);
        componentManager.Property_TakeImpact.RemoveEvent(this);
        // SpeedState is cleared as well, covering handlers a subclass registers with this as
        // owner.
        componentManager.Property_SpeedState.RemoveEvent(this);
        
        StopContiniousBurnSound();
        StopContiniousRollingSound();
        
        // After the named loops, any looping sound still on the player is stopped too.
        soundPlayer.StopAllContiniousSounds();
    }

    /// <summary>
    /// Only the burn loop is stopped; rolling and other loops keep playing.
    /// </summary>
    public virtual void Reset()
    {
        StopContiniousBurnSound();
    }

    protected virtual void OnBurnChanged(bool burning)
    {
        if (burning)
        {
            PlayContiniousBurnSound();
        }
        else
        {
            StopContiniousBurnSound();
        }
    }

    protected virtual void OnWallCollision(float force)
    {
        PlayCollisionWithWallSound(force);
    }

    protected void PlayContiniousBurnSound()
    {
        // Skips starting when the burn loop already plays, so repeated true notifications don't
        // stack instances.
        if (soundPlayer.IsContiniusSoundPlaying(burningBallSoundEvent)) { return; }

        soundPlayer.PlayContiniousSound(burningBallSoundEvent);
    }

    protected void StopContiniousBurnSound()
    {
        soundPlayer.StopContiniousSound(burningBallSoundEvent);
    }

    public void StopContiniousRollingSound()
    {
        soundPlayer.StopContiniousSound(ballRollingSoundEvent);
    }

    public virtual void PlayCollisionWithWallSound(float force)
    {
        // The force is written to the wall force parameter linked in Awake.
        soundPlayer.PlaySound(impactWallSoundEvent, ref impactForceWallId, force);
    }

    public void OnBallCollision(float force)
    {
        soundPlayer.PlaySound(impactBallSoundEvent, ref impactForceBallId, force);
    }

    public void OnInvincibleImpact()
    {
        soundPlayer.PlaySound(impactInvincibleSoundEvent);
    }
    
    public void OnTakeImpact()
    {
        // The true argument is handed to SoundPlayer unchanged.
        soundPlayer.PlaySound(playerTakingImpactSoundEvent, true);
    }
    
    /// <summary>
    /// Pass-throughs letting other code play or stop any event on this ball's player.
    /// </summary>
    public void PlaySound(string eventName)
    {
        soundPlayer.PlaySound(eventName);
    }
    public void PlayContiniousSound(string eventName)
    {
        soundPlayer.PlayContiniousSound(eventName);
    }
    public void StopContiniousSound(string eventName)
    {
        soundPlayer.StopContiniousSound(eventName);
    }
}
