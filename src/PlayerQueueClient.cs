/*
 * Drives the charged shot on the client. A state change into Charge resets the charge and turns on
 * charging; each Tick then advances the charge by TimeData.TickRate toward maxChargeTime, updates
 * the aim canvas and burnout effect, fires MaxCharge once at full charge and starts a spin of the
 * model past a threshold. Going from Charge straight to Dash counts as a release and plays a sound
 * chosen by the charge reached. SetState turns the snapshot's yaw into the aim direction used
 * while charging.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using DralaLio;
using DralaLio.PlayerComponents;
using Shapes;
using UnityEngine;

public class PlayerQueueClient : MonoBehaviour
{
    [SerializeField] private PlayerCanvas queueAimCanvas;

    [SerializeField] private float maxChargeTime;
    private float currentChargeTime;
    private float currentCharge;
    private Vector2 aimDirection;

    /// <summary>
    /// Fired once per charge when it reaches 1; the blink component and PlayerSoundManager listen
    /// to it.
    /// </summary>
    public PropertyEvent MaxCharge = new PropertyEvent();

    private PlayerItemClient _playerItem;
    private bool isChargingShot;

    #region Spin

    public Coroutine spiningCoroutine;

    public float minSpinSpeed;
    public float maxSpinSpeed;
    public AnimationCurve spinCurve;
    public float timeToReachMaxSpinSpeed;
    /// <summary>
    /// Charge fraction, from 0 to 1, at which the model starts spinning.
    /// </summary>
    public float chargeToStartSpining;

    public Ease firstSpinEase;

    private Sequence spiningSequence;
    #endregion


    public void Init(PlayerItemClient playerItem)
    {
        this._playerItem = playerItem;

        MaxCharge.AddEvent(playerItem.GetPlayerBlink().BlinkDelay, this, false);
        _playerItem.StateManager.GetStateMachine().OnStateChange += OnStateChange;
    }

    public void Tick()
    {
        if(!isChargingShot) return;
        
        UpdateAimDirection();
        Charge();
    }
        
    private void UpdateAimDirection()
    {
        queueAimCanvas.UpdateAimAngle(aimDirection);
        _playerItem.PlayerFXManager.SetChargeBurnoutRotation(aimDirection);
    }

    /// <summary>
    /// The fraction is accumulated time over maxChargeTime: with maxChargeTime 2, one second of
    /// ticks gives 0.5. The early return after capping at 1 keeps MaxCharge from firing again.
    /// </summary>
    private void Charge()
    {
        if (currentCharge >= 1)
            return;

        currentChargeTime += TimeData.TickRate;
        currentCharge = currentChargeTime / maxChargeTime;

        if (currentCharge >= 1)
        {
            currentCharge = 1f;
            MaxCharge.Fire();
        }

        if(spiningCoroutine == null && currentCharge >= chargeToStartSpining)
        {
            StartSpiningCoroutine();
        }

        queueAimCanvas.UpdateSprite(currentCharge);
    }

    /// <summary>
    /// A full charge plays the max-charge release, one above 0.4 plays the normal release, and a
    /// weaker one is silent.
    /// </summary>
    private void Shoot()
    {
        StopSpiningCoroutine();

        if (currentCharge >= 1)
        {
           _playerItem.PlayerSoundManager.PlayReleaseMaxChargeSound();
        }
        else if(currentCharge > 0.4f)
        {
            _playerItem.PlayerSoundManager.PlayReleaseSound();
        }
    }

    private void OnStateChange()
    {
        PlayerState currentState = _playerItem.StateManager.GetStateMachine().CurrentState;
        PlayerState previousState = _playerItem.StateManager.GetStateMachine().PreviousState;

        // Charge values reset on every state change that lands in Charge.
        isChargingShot = currentState == PlayerState.Charge;

        if(previousState == PlayerState.Charge && currentState == PlayerState.Dash)
        {
            Shoot();
        }
        
        if(isChargingShot)
        {
            currentCharge = 0;
            currentChargeTime = 0;
        }
    }

    #region Spin
    /// <summary>
    /// Returns null without starting anything when a spin is already running.
    /// </summary>
    public Coroutine StartSpiningCoroutine()
    {
        if(spiningCoroutine != null) return null;

        spiningCoroutine = StartCoroutine(SpiningCoroutine());
        return spiningCoroutine;
    }

    /// <summary>
    /// Speed is minSpinSpeed plus the curve at t over timeToReachMaxSpinSpeed times the range: min
    /// 100, max 500 and a curve value of 0.5 give 300 degrees per second. This uses frame time,
    /// while the charge uses tick time.
    /// </summary>
    public IEnumerator SpiningCoroutine()
    {

        float t = 0;
        float spinSpeed = minSpinSpeed;

        while(isChargingShot)
        {
            spinSpeed = minSpinSpeed + spinCurve.Evaluate(t / timeToReachMaxSpinSpeed) * (maxSpinSpeed - minSpinSpeed);

            _playerItem.modelForSpin.transform.Rotate(_playerItem.modelForSpin.transform.right, spinSpeed * Time.deltaTime, Space.World);

            t += Time.deltaTime;
            yield return null;
        }
    }

    /// <summary>
    /// Clearing the handle is what lets StartSpiningCoroutine start a new spin, since the field is
    /// not cleared when the loop ends by itself.
    /// </summary>
    public void StopSpiningCoroutine()
    {
        if(spiningCoroutine != null)
        {
            StopCoroutine(spiningCoroutine);
            spiningCoroutine = null;
        }
    }

    #endregion

    private void OnDestroy()
    {
        _playerItem.StateManager.GetStateMachine().OnStateChange -= OnStateChange;
    }

    /// <summary>
    /// Converts yaw to a planar direction (sin, cos): 0 degrees gives (0, 1) and 90 degrees gives
    /// (1, 0).
    /// </summary>
    public void SetState(Quaternion rotation)
    {
        float angle = rotation.eulerAngles.y;
        aimDirection = new Vector2(Mathf.Sin(Mathf.Deg2Rad * angle), Mathf.Cos(Mathf.Deg2Rad * angle));
    }
}
