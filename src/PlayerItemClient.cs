/*
 * Shows one player on the client and applies the server's snapshots to it. Awake builds the
 * PlayerStateManager and a camera target, Init binds a match player and passes this object to each
 * sub-component, and SetState copies a received PlayerItemState onto the transform, state machine,
 * kick, queue, speed, alive flag and effects. The state machine's OnStateChange event is shared:
 * this class, the queue, kick and sound components each subscribe to it. The Get methods and the
 * two lazy properties use the serialized reference when set and otherwise fetch the component once
 * and cache it.
 */
using MoreMountains.Tools;
using MoreMountains.Feedbacks;
using UnityEngine;
using Shapes;
using BrunoMikoski.AnimationSequencer;
using DralaLio;
using UnityEngine.Playables;
using DG.Tweening;
using DralaLio.BallComponent;
using DralaLio.PlayerComponents;
using DralaLio.UI;

public class PlayerItemClient : ComponentManagerClient
{
    /// <summary>
    /// Transform that PlayerQueueClient rotates while charging; ResetModelForSpin puts its local
    /// rotation back to identity.
    /// </summary>
    public GameObject modelForSpin;
    public IPlayerMatch Player;

    /// <summary>
    /// Init overwrites this with the match player's name, which also becomes the GameObject name.
    /// </summary>
    [Tooltip("Only used if the character is player-controlled. The PlayerID must match an input manager's PlayerID. It's also used to match Unity's input settings. So you'll be safe if you keep to Player1, Player2, Player3 or Player4")]
    public string PlayerName = "";

    [Header("Player Canvas")]
    public PlayerCanvas canvas;
    public SpeedCanvas SpeedCanvas;
    public NameCanvas NameCanvas;

    [Header("Player Component")]
    public PlayerQueueClient playerQueue;
    public PlayerEffectManagerClient playerEffectManager;
    public PlayerKickClient playerKick;
    public PlayerSkinClient playerSkin;
    public Face face;
    public PlayerSoundManager PlayerSoundManager;
    public PlayerFXManager PlayerFXManager;
    public PlayerBlink playerBlink;
    public PlayerTargetIndicator PlayerTargetIndicator;
    public PlayerAnimatorManager PlayerAnimatorManager;
    public HDRumbleController rumbleController;
    public PlayerStateManager StateManager;
    public GameObject shadow;
    /// <summary>
    /// Created in Awake as a child placed at this player's origin.
    /// </summary>
    public GameObject CameraTarget { get; set; }
    private PlayerProps _playerProps;
    private PlayerModifierCanvas _playerModifierCanvas;

    public Property<bool> Property_Freeze = new Property<bool>();
    /// <summary>
    /// PlayerSoundManager listens to this event to play the getting-kicked sound.
    /// </summary>
    public PropertyEvent Property_GettingKicked = new PropertyEvent();

    #region Common

    /// <summary>
    /// Both read through Player, so they throw a NullReferenceException until Init has assigned it.
    /// </summary>
    public PlayerInput Inputs => Player.PlayerInput;
    public Team Team => Player.Team;

    /// <summary>
    /// Unity runs Awake before OnEnable on the same component, so StateManager already exists when
    /// OnEnable subscribes to its state machine.
    /// </summary>
    protected void Awake()
    {
        StateManager = new PlayerStateManager(gameObject);
        CreateCameraTarget();
    }

    public void ResetModelForSpin()
    {
        modelForSpin.transform.localRotation = Quaternion.Euler(Vector3.zero);
    }

    public override void Reset(bool shield = true)
    {
        base.Reset();
        PlayerAnimatorManager.Reset();
    }

    /// <summary>
    /// Player must be assigned first, because Team and the sub-component Init calls read it; the
    /// Ring cast throws if the ring is not a PlayerRing.
    /// </summary>
    public void Init(IPlayerMatch player)
    {
        Player = player;
        PlayerName = player.Name;
        Id = player.PlayerId;
        gameObject.name = PlayerName;

        PlayerTargetIndicator.Init(this);
        PlayerAnimatorManager.Init(this);

        PlayerSoundManager.Init(this);
        PlayerFXManager.Init(this);
        playerSkin.Init(Team);
        playerEffectManager.Init(this);

        NameCanvas.Init(this);
        canvas.Init(this);
        GetPlayerBlink().Init(this);
        ((PlayerRing)Ring).Init(this);

        GetPlayerQueue().Init(this);

        GetPlayerKick().Init(this);
        GetRumbleController().Init(this);
    }

    /// <summary>
    /// Reuses an existing target, else creates one, and always reparents it at local zero so the
    /// camera follows the player's origin.
    /// </summary>
    private void CreateCameraTarget()
    {
        if (CameraTarget == null)
        {
            CameraTarget = new GameObject();
        }
        
        CameraTarget.transform.SetParent(this.transform);
        CameraTarget.transform.localPosition = Vector3.zero;
        CameraTarget.name = "CameraTarget";
    }

    /// <summary>
    /// The skin is initialised again with the team and team props are set before the model is shown
    /// and the jump-out animation plays.
    /// </summary>
    public void OnSpawn(Vector3 position)
    {
        transform.position = position;
        playerSkin.Init(Team);
        PlayerProps.SetupTeamProps();
        NameCanvas.Show();

        Show(true);
        PlayerSoundManager.PlayFirstSpawnSound();
        PlayerAnimatorManager.JumpOut();
    }

    /// <summary>
    /// Per tick, the animator is updated first and then the queue advances its charge.
    /// </summary>
    public void Tick(int PlayerId, bool smallTick)
    {
        PlayerAnimatorManager.UpdateAnimator();
        GetPlayerQueue().Tick();
    }

    /// <summary>
    /// The shadow is optional, so it is toggled only when assigned.
    /// </summary>
    public void Show(bool show)
    {
        canvas.gameObject.SetActive(show);

        model.SetActive(show);

        if (shadow != null)
        {
            shadow.SetActive(show);
        }
    }

    public void DeactivateName()
    {
        NameCanvas.gameObject.SetActive(false);
    }

    public PlayerState CurrentState()
    {
        return StateManager.GetStateMachine().CurrentState;
    }

    public PlayerState PreviousState()
    {
        return StateManager.GetStateMachine().PreviousState;
    }

    #endregion

    #region Get Components

    /// <summary>
    /// Each getter returns null if the field is empty and no such component is on this GameObject.
    /// </summary>
    public HDRumbleController GetRumbleController()
    {
        if (rumbleController == null)
        {
            rumbleController = GetComponent<HDRumbleController>();
        }
        return rumbleController;
    }

    public PlayerQueueClient GetPlayerQueue()
    {
        if (playerQueue == null)
        {
            playerQueue = GetComponent<PlayerQueueClient>();
        }
        return playerQueue;
    }

    public PlayerKickClient GetPlayerKick()
    {
        if (playerKick == null)
        {
            playerKick = GetComponent<PlayerKickClient>();
        }
        return playerKick;
    }

    public PlayerBlink GetPlayerBlink()
    {
        if (playerBlink == null)
        {
            playerBlink = GetComponent<PlayerBlink>();
        }
        return playerBlink;
    }

    public PlayerSkinClient GetPlayerSkin()
    {
        if (playerSkin == null)
        {
            playerSkin = GetComponent<PlayerSkinClient>();
        }
        return playerSkin;
    }

     /// <summary>
     /// Unlike the other getters, this searches the model's children rather than this GameObject.
     /// </summary>
     public Face GetFace()
     {
         if (face == null)
         {
             face = model.GetComponentInChildren<Face>();
         }

         return face;
     }

     public PlayerProps PlayerProps
     {
         get
         {
             if(_playerProps == null)
             {
                 _playerProps = GetComponent<PlayerProps>();
             }
             
             return _playerProps;
         }

         set => _playerProps = value;
     }

     public PlayerModifierCanvas PlayerModifierCanvas
     {
         get
         {
             if (_playerModifierCanvas == null)
             {
                 _playerModifierCanvas = GetComponentInChildren<PlayerModifierCanvas>();
             }

             return _playerModifierCanvas;
         }

         set => _playerModifierCanvas = value;
     }

     #endregion

    /// <summary>
    /// Applies one server snapshot. ChangeState must run before the kick's SetState, which reads
    /// CurrentState to decide whether the target ring is shown.
    /// </summary>
    public void SetState(PlayerItemState playerItemState)
    {
        PlayerState playerState = (PlayerState) playerItemState.PlayerState;
        SpeedState speedState = (SpeedState) playerItemState.SpeedState;
        PlayerKickState playerKickState = playerItemState.PlayerKickState;

        transform.position = playerItemState.Position;

        // While aiming, a pitched rotation is flattened to yaw only: euler (30, 90, 0) makes the
        // model face (0, 90, 0).
        if (playerState == PlayerState.Aim && playerItemState.Rotation.eulerAngles.x != 0)
        {
            model.transform.rotation = Quaternion.Euler(0, playerItemState.Rotation.eulerAngles.y, 0);
        }
        else
        {
            model.transform.rotation = playerItemState.Rotation;
        }

        transform.localScale = playerItemState.LocalScale;
        CurrentVelocity = playerItemState.Velocity;

        // Outside Charge and Dash, the spin is undone and its coroutine is stopped, which also
        // clears the handle so a later charge can spin again.
        if (playerState != PlayerState.Charge && playerState != PlayerState.Dash)
        {
            ResetModelForSpin();
            GetPlayerQueue().StopSpiningCoroutine();
        }

        StateManager.ChangeState(playerState);
        GetPlayerKick().SetState(playerKickState);

        GetPlayerQueue().SetState(playerItemState.Rotation);

        // The speed state is written only when it differs from the current value.
        if (Property_SpeedState.Value != speedState)
        {
            Property_SpeedState.Value = speedState;
        }

        // A change in the alive flag activates or deactivates the whole GameObject; deactivating
        // runs OnDisable, which unsubscribes from state changes.
        if (Player.IsAlive != playerItemState.IsAlive)
        {
            Player.IsAlive = playerItemState.IsAlive;
            gameObject.SetActive(Player.IsAlive);
        }

        
        playerEffectManager.SetState(playerItemState.Effects);
    }

    /// <summary>
    /// Entering Death is reported to the level manager as a stun event for this player's Id.
    /// </summary>
    private void OnStateChange()
    {
        if(CurrentState() == PlayerState.Death)
        {
            LevelManagerClient.Instance.DralaLioEvent_PlayerStun(Id);
        }
    }

    #region Suscription

    private void OnEnable()
    {
        StateManager.GetStateMachine().OnStateChange += OnStateChange;
    }

    private void OnDisable()
    {
        StateManager.GetStateMachine().OnStateChange -= OnStateChange;
    }
    #endregion


}
