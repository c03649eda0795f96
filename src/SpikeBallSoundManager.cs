/*
 * Extends the ball sounds for the spike ball: the rolling loop follows the ball's scaled speed and
 * a deploy flag, and wall impacts carry that flag too. The flag comes from the root
 * BallItemClient's speed state, fired once on enable so it starts in step, and a deploy sound
 * plays each time the state changes to anything but None.
 */
using UnityEngine;
using FMOD.Studio;
using FMODUnity;
using DralaLio.BallComponent;

public class SpikeBallSoundManager : BallSoundManager
{
    [EventRef]
    public string spikeKillSoundEvent = "";
    [EventRef]
    public string spikeDeploySoundEvent = "";

    private bool isSpikeBallDeploy;

    /// <summary>
    /// Does not call the base Awake; it takes the root BallItemClient as the component manager and
    /// links the same events, the wall impact with two parameters.
    /// </summary>
    protected override void Awake()
    {
        componentManager = transform.root.GetComponent<BallItemClient>();
        
        soundPlayer.LinkEventWithParameter(ballRollingSoundEvent, currentSpeedName, ref currentSpeedId, isDeployName, ref isDeployId);
        // Wall impacts are linked to the deploy parameter as well as the force parameter used by
        // the base class.
        soundPlayer.LinkEventWithParameter(impactWallSoundEvent, isDeployWallCollisionName, ref isDeployWallCollisionId, impactForceWallName, ref impactForceWallId);
        soundPlayer.LinkEventWithParameter(impactBallSoundEvent, impactForceBallName, ref impactForceBallId);
    }

    protected void FixedUpdate()
    {
        // Below a speed of 0.1 the rolling loop stops; otherwise it is played each physics step
        // with the scaled speed and the deploy flag as 1 or 0.
        if (componentManager.CurrentVelocity.magnitude >= 0.1f)
        {
            float ballSpeed = componentManager.CurrentVelocity.magnitude;
            ballSpeed = SingletonMB<GameType>.Instance.gamePhysicData.GetBallSpeedScaled(ballSpeed);

            soundPlayer.PlayContiniousSound(ballRollingSoundEvent, ref currentSpeedId, ballSpeed, ref isDeployId, isSpikeBallDeploy ? 1 : 0);
        }
        else
        {
            soundPlayer.StopContiniousSound(ballRollingSoundEvent);
        }
    }

    protected override void OnEnable()
    {
        base.OnEnable();
        componentManager.Property_SpeedState.AddEventAndFire(CanKillChanged, this);
    }

    protected override void OnDisable()
    {
        base.OnDisable();
        componentManager.Property_SpeedState.RemoveEvent(CanKillChanged);

    }

    private void CanKillChanged(SpeedState speedState)
    {
        // Any state other than None counts as deployed.
        isSpikeBallDeploy = speedState != SpeedState.None;
        
        if (isSpikeBallDeploy)
        {
            PlaySpikeDeploySound();
        }
    }

    public override void PlayCollisionWithWallSound(float force)
    {
        // Sends the deploy flag with the values 0 and 1 through the deploy parameter, then the
        // force through the wall force parameter.
        soundPlayer.PlaySound(impactWallSoundEvent, ref isDeployWallCollisionId, isSpikeBallDeploy, 0f, 1f, ref impactForceWallId, force);
    }

    public void PlaySpikeDeploySound()
    {
        soundPlayer.PlaySound(spikeDeploySoundEvent);
    }

    public void PlaySpikeKillSound()
    {
        soundPlayer.PlaySound(spikeKillSoundEvent);
    }
}
