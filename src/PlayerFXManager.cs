/*
 * Plays a player's visual effects. Init sets the shield colours. State changes start and stop the
 * stun, charge and kick particles and switch the shield's bone tracking on or off. Listeners on
 * the effect manager's invincible and freeze properties drive the shield and ice cube, and the
 * queue's max charge plays a burst. GetPlayerItem finds the PlayerItemClient on the root object
 * when Init has not yet run, which lets OnEnable subscribe before Init. Subscriptions made in
 * OnEnable are removed in OnDisable, and the one made in Start is removed in OnDestroy.
 */
using UnityEngine;

using DG.Tweening;
using MoreMountains.Tools;

public class PlayerFXManager : FXManager
{
    //whole body
    public ParticleSystem hotPotatoStatic;
    public ParticleSystem hotPotatoStaticEnd;
    public ParticleSystem chargeBurnoutParticles;
    public ParticleSystem chargeSpinUpParticles;
    public GameObject shield;
    public MeshRenderer shieldRenderer;
    BoneTracker shieldBoneTracker;
    public GameObject IceCube;
    public ParticleSystem kickAnim;
    public ParticleSystem kickFx;
    public GameObject fxHolder;

    [SerializeField] private ParticleSystem stunStarsWorld;
    [SerializeField] private ParticleSystem stunStarsLocal;
    [SerializeField] private ParticleSystem stunRings;
    /// <summary>
    /// Used by the speed handler: index 0 for maximum and rolling, 1 for stun and 2 for recovering.
    /// </summary>
    [SerializeField] private float[] emissionRates = new float[3];

    public ParticleSystem fullyChargeFx;

    PlayerItemClient playerItem;

    protected override void Awake()
    {
        base.Awake();

    }


    public void Init(PlayerItemClient playerItem)
    {
        this.shieldBoneTracker = this.shield.GetComponent<BoneTracker>();
        this.playerItem = playerItem;

        PlayerColorPalette colorPalette = playerItem.Player.SetupData.colorPalette;
        // The shield is shrunk to 0.1 before the palette check, so it is shrunk even when there is
        // no palette and its colours stay unset.
        shield.transform.localScale = new Vector3(0.1f, 0.1f, 0.1f);
        if (colorPalette == null)
        {
            return;
        }
        SetShieldColors(colorPalette.shield, colorPalette.shieldRim);
    }

    private void Start()
    {
        GetPlayerItem().StateManager.GetStateMachine().OnStateChange += OnStateChange;

    }

    protected override void OnEnable()
    {
        base.OnEnable();
        hotPotatoStatic.Stop();
        hotPotatoStaticEnd.Stop();
        ToggleStunEmission(false);

        GetPlayerItem().GetPlayerQueue().MaxCharge.AddEvent(OnQueueMaxCharge, this, true);
        GetPlayerItem().playerEffectManager.Property_Invincible.AddEventAndFire(OnInvincibleChanged, this, true);
        GetPlayerItem().playerEffectManager.Property_Freeze.AddEventAndFire(OnFreezeChanged, this, true);
    }

    [System.Obsolete]
    private void OnSpeedStateChanged(SpeedState speedState)
    {
        switch (speedState)
        {
            case SpeedState.Maximum:
                stunStarsLocal.emissionRate = emissionRates[0];
                break;
            case SpeedState.Rolling:
                stunStarsLocal.emissionRate = emissionRates[0];
                break;
            case SpeedState.Stun:
                stunStarsWorld.emissionRate = emissionRates[1];
                break;
            case SpeedState.Recovering:
                stunStarsWorld.emissionRate = emissionRates[2];
                break;
        }
    }

    protected override void OnDisable()
    {
        base.OnDisable();
        GetPlayerItem().GetPlayerQueue().MaxCharge.RemoveEvent(this);
        GetPlayerItem().playerEffectManager.Property_Invincible.RemoveEvent(this);
        GetPlayerItem().playerEffectManager.Property_Freeze.RemoveEvent(this);
    }

    private void OnDestroy()
    {
        GetPlayerItem().StateManager.GetStateMachine().OnStateChange -= OnStateChange;
    }
    #region INVINCIBLE EFFECT
    public void ActivateStatic()
    {
        hotPotatoStatic?.Play();
    }

    public void DeactivateStatic()
    {
        hotPotatoStatic?.Stop();
    }

    public void SetShieldColors(Color baseColor, Color rim)
    {
        if (shieldRenderer == null)
        {
            shieldRenderer = this.shield.GetComponent<MeshRenderer>();
        }
        shieldRenderer.material.SetColor("_BaseColor", baseColor);
        shieldRenderer.material.SetColor("_RimColor", rim);
        // Random.Range with int arguments excludes the maximum, so each shield material gets a
        // seed from 0 to 499.
        shieldRenderer.material.SetInt("_seed", UnityEngine.Random.Range(0, 500));
    }

    private void OnInvincibleChanged(bool invincible)
    {
        // The shield grows from a known small size; it shrinks from the size it has, so a player
        // that is not invincible (as when enabled again) shows no shield.
        if (invincible) { shield.transform.localScale = new Vector3(.01f, .01f, .01f); shield.transform.DOScale(new Vector3(1.8f, 1.8f, 1.8f), .3f).SetEase(Ease.OutElastic); return; }

        shield.transform.DOScale(new Vector3(.01f, .01f, .01f), .25f);
    }
    #endregion
    #region FREEZE EFFECT
    private void OnFreezeChanged(bool freeze)
    {
        IceCube.SetActive(freeze);
    }
    #endregion

    public void SetChargeBurnoutRotation(Vector3 aimDirection)
    {
        float angle = Vector2.SignedAngle(Vector2.up, aimDirection);
        // aimDirection is converted to a Vector2, so its z is dropped. Example: pointing left
        // gives angle 90, so the burnout faces Y 90 and the spin-up faces Y 0, which keeps the two
        // systems 90 degrees apart.
        chargeBurnoutParticles.transform.eulerAngles = new Vector3(0, 180 - angle, 0);
        chargeSpinUpParticles.transform.eulerAngles = new Vector3(0, 90 - angle, 0);
    }

    void OnQueueMaxCharge()
    {
        fullyChargeFx.Play();
    }

    public void RotateFx()
    {
        // The holder receives the model's world rotation as its local rotation.
        fxHolder.transform.localRotation = playerItem.model.transform.rotation;
    }



    public void PlayKickFX(Vector3 impactFxPos)
    {
        // Stopping first lets a new kick restart the effect at the new point instead of continuing
        // the previous one.
        if (kickFx.isPlaying)
        {
            kickFx.Stop();
        }

        kickFx.transform.position = impactFxPos;

        kickFx.Play();
    }

    private void ToggleStunEmission(bool active)
    {
        if (active)
        {
            stunRings.gameObject.SetActive(true);

            stunStarsWorld.Play();
            stunStarsLocal.gameObject.SetActive(true);
        }
        else
        {
            stunRings.gameObject.SetActive(false);

            stunStarsWorld.Stop();
            stunStarsLocal.gameObject.SetActive(false);
        }
    }

    private void OnStateChange()
    {
        PlayerState state = playerItem.StateManager.GetStateMachine().CurrentState;
        PlayerState prevState = playerItem.StateManager.GetStateMachine().PreviousState;

        // The entered state is handled before the state that was left, so a stop for the old state
        // runs after any start for the new one.
        switch (state)
        {
            case PlayerState.Rolling:


                // Rolling takes the shield off bone tracking and centres it on the player. Kick
                // and Standing turn tracking back on, and ChargingShot turns it off.
                shieldBoneTracker.SetActive(false);
                shield.transform.localPosition = Vector3.zero;

                break;

            case PlayerState.Stun:
                ToggleStunEmission(true);
                break;
            case PlayerState.Kick:
                shieldBoneTracker.SetActive(true);
                RotateFx();
                kickAnim.Play();
                break;
            case PlayerState.ChargingShot:
                chargeBurnoutParticles.Play();
                chargeSpinUpParticles.Play();
                shieldBoneTracker.SetActive(false);
                break;
            case PlayerState.Standing:
                shieldBoneTracker.SetActive(true);
                break;
        }

        switch (prevState)
        {
            case PlayerState.ChargingShot:
                chargeBurnoutParticles.Stop();
                chargeSpinUpParticles.Stop();
                break;
            case PlayerState.Stun:
                // Stun emission carries across Stun and Recovering in either direction. Stun to
                // Recovering keeps the stars and rings on, while Recovering to Standing turns them
                // off.
                if (state != PlayerState.Recovering)
                {
                    ToggleStunEmission(false);
                }
                break;
            case PlayerState.Recovering:

                if (state != PlayerState.Stun)
                {
                    ToggleStunEmission(false);
                }
                break;
        }
    }

    public PlayerItemClient GetPlayerItem()
    {
        if (playerItem == null)
        {
            playerItem = transform.root.GetComponent<PlayerItemClient>();
        }
        return playerItem;
    }
}
