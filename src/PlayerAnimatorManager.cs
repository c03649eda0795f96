/*
 * Drives a player's Animator from game state. Init hashes the parameter names and keeps only those
 * the controller has. Start subscribes to the state machine and to the kick state. OnStateChange
 * keeps one flag per player state, and UpdateAnimator writes those flags and the current speed
 * into the Animator. Init must run before Start, because Start reads playerItem and every update
 * call uses the list that Init builds.
 */
using System.Collections.Generic;
using FMODUnity;
using MoreMountains.Feedbacks;
using MoreMountains.Tools;
using UnityEngine;

public class PlayerAnimatorManager : MonoBehaviour
{
    [SerializeField] private Animator animator;

    private PlayerItemClient playerItem;
    /// <summary>
    /// Init fills this list with only the hashes the controller has, and every update call receives
    /// it together with the hash.
    /// </summary>
    private List<int> _animatorParameters { get; set; }
    private const string _speedAnimationParameterName = "Speed";
    private int _speedAnimationParameter;
    private const string _chassedAnimationParameterName = "Chassed";
    private int _chassedAnimationParameter;
    private const string _retractedAnimationParameterName = "Retracted";
    private int _retractedAnimationParameter;
    private const string _standingAnimationParameterName = "Standing";
    private int _standingAnimationParameter;
    private const string _rollingAnimationParameterName = "Rolling";
    private int _rollingAnimationParameter;
    private const string _stunAnimationParameterName = "Stun";
    private int _stunAnimationParameter;
    private const string _kickAnimationParameterName = "Kick";
    private int _kickAnimationParameter;
    private const string _kickSpeedAnimationParameterName = "KickAimSpeed";
    private int _kickSpeedAnimationParameter;

    /// <summary>
    /// There is one flag per animated state. Only isStanding starts true, so the Standing bool
    /// holds before any state change arrives.
    /// </summary>
    private bool isStanding = true;
    private bool isChargingShot = false;
    private bool isStun = false;
    private bool isFreezed = false;
    private bool isRolling = false;
    private bool isChassed = false;
    private bool isKicking = false;
    private bool isGettingKicked = false;

    public void Init(PlayerItemClient playerItem)
    {
        this.playerItem = playerItem;

        _animatorParameters = new List<int>();

        RegisterAnimatorParameter(_speedAnimationParameterName, AnimatorControllerParameterType.Float, out _speedAnimationParameter);
        RegisterAnimatorParameter(_chassedAnimationParameterName, AnimatorControllerParameterType.Float, out _chassedAnimationParameter);

        RegisterAnimatorParameter(_retractedAnimationParameterName, AnimatorControllerParameterType.Bool, out _retractedAnimationParameter);
        RegisterAnimatorParameter(_standingAnimationParameterName, AnimatorControllerParameterType.Bool, out _standingAnimationParameter);
        RegisterAnimatorParameter(_rollingAnimationParameterName, AnimatorControllerParameterType.Bool, out _rollingAnimationParameter);
        RegisterAnimatorParameter(_stunAnimationParameterName, AnimatorControllerParameterType.Bool, out _stunAnimationParameter);
        RegisterAnimatorParameter(_kickAnimationParameterName, AnimatorControllerParameterType.Bool, out _kickAnimationParameter);
        RegisterAnimatorParameter(_kickSpeedAnimationParameterName, AnimatorControllerParameterType.Float, out _kickSpeedAnimationParameter);
    }

    public void UpdateAnimator()
    {
        // Returns until Init has supplied the player item, because the speed is read from its
        // velocity.
        if (!playerItem) { return; }

        float _currentMovementSpeed = playerItem.CurrentVelocity.magnitude;
        // Speed is forced to 0 while the player is getting kicked, so the pushed body does not
        // play its movement animation.
        animator.UpdateAnimatorFloat(_speedAnimationParameter, !isGettingKicked ? _currentMovementSpeed : 0, _animatorParameters);
        animator.UpdateAnimatorFloat(_chassedAnimationParameter, isChassed ? 1 : 0, _animatorParameters);

        animator.UpdateAnimatorBool(_retractedAnimationParameter, isChargingShot, _animatorParameters);
        // Standing stays true while chassed, and Stun below also covers freeze, so several states
        // share one bool.
        animator.UpdateAnimatorBool(_standingAnimationParameter, isStanding || isChassed, _animatorParameters);
        animator.UpdateAnimatorBool(_rollingAnimationParameter, isRolling, _animatorParameters);
        animator.UpdateAnimatorBool(_stunAnimationParameter, isStun || isFreezed, _animatorParameters);
        animator.UpdateAnimatorBool(_kickAnimationParameter, isKicking, _animatorParameters);
    }

    protected void RegisterAnimatorParameter(string parameterName, AnimatorControllerParameterType parameterType, out int parameter)
    {
        // The hash is always written out, even when the animator is missing or lacks the
        // parameter. Only the list entry depends on the check.
        parameter = Animator.StringToHash(parameterName);

        if (animator == null) { return; }

        if (animator.MMHasParameterOfType(parameterName, parameterType))
        {
            _animatorParameters.Add(parameter);
        }
    }

    private void Start()
    {
        playerItem.StateManager.GetStateMachine().OnStateChange += OnStateChange;
        playerItem.GetPlayerKick().Property_KickState.AddEventAndFire(OnKickState, this, false);
    }

    private void OnDestroy()
    {
        playerItem.StateManager.GetStateMachine().OnStateChange -= OnStateChange;
        playerItem.GetPlayerKick().Property_KickState.RemoveEvent(this);
    }

    private void OnStateChange()
    {
        var state = playerItem.CurrentState();
        var prevState = playerItem.PreviousState();

        // The flag of the state being left is cleared before the flag of the state entered is set.
        // If the previous and current states are the same, the flag therefore ends up true.
        switch (prevState)
        {
            case PlayerState.Standing:
                isStanding = false;
                break;
            case PlayerState.Kick:
                isKicking = false;
                break;
            case PlayerState.Stun:
                isStun = false;
                break;
            case PlayerState.Rolling:
                isRolling = false;
                break;
            case PlayerState.ChargingShot:
                isChargingShot = false;
                break;
            case PlayerState.Chassed:
                isChassed = false;
                break;
            case PlayerState.Freezed:
                isFreezed = false;
                break;
            case PlayerState.GettingKicked:
                isGettingKicked = false;
                break;
        }

        switch (state)
        {
            //standing 
            case PlayerState.Standing:
                isStanding = true;
                break;
            //kicks
            case PlayerState.Kick:
                // Restarts the kick clip from time 0 on layer 0 each time Kick is entered, even
                // when it is already playing.
                StartKick();
                isKicking = true;
                break;
            //speedstates
            case PlayerState.Stun:
                isStun = true;
                break;
            case PlayerState.Rolling:
                isRolling = true;
                break;
            //charging states
            case PlayerState.ChargingShot:
                isChargingShot = true;
                break;

            //state machine states
            case PlayerState.Chassed:
                isChassed = true;
                break;
            case PlayerState.Freezed:
                isFreezed = true;
                break;
            case PlayerState.GettingKicked:
                isGettingKicked = true;
                break;
        }
    }

    private void OnKickState(KickStateValues kickState)
    {
        if (kickState == KickStateValues.SHOOTING)
        {
            // A speed of 0.005 nearly freezes the kick animation while shooting; every other kick
            // state restores normal speed 1.
            KickAimSpeed(.005f);
        }
        else
        {
            KickAimSpeed(1);
        }
    }

    public void KickAimSpeed(float speed)
    {
        animator.UpdateAnimatorFloat(_kickSpeedAnimationParameter, speed, _animatorParameters);
    }

    private void StartKick()
    {
        animator.Play("TestSimpleRig|Kick", 0, 0);
    }
    public void Reset()
    {
        KickAimSpeed(1);
    }
    public void JumpOut()
    {
        animator.Play("JumpOut");
    }
}
