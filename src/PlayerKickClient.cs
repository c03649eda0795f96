/*
 * Runs the kick aim display for one player from server snapshots. SetState resolves the snapshot's
 * target id into a player or ball through LevelManagerClient, moves the highlight ring and the
 * ball indicator, and reacts to kick-state transitions by starting the aim or the shot, refreshing
 * the aim on every Unlocked snapshot. KickActionWatcher is a coroutine, started only for players
 * whose input id is not -1, that decides when the kick button hint may appear. Init must run
 * before SetState, since both use the owning PlayerItemClient.
 */
using System.Collections;
using System.Collections.Generic;
using MoreMountains.Feedbacks;
using DralaLio;
using DralaLio.BallComponent;
using DralaLio.UI;
using Shapes;
using UnityEngine;

public class PlayerKickClient : MonoBehaviour
{
    [SerializeField] private KickAimCanvas kickAimCanvas;
    [SerializeField] private float aimMaxAngle;
    /// <summary>
    /// Real-time delay, in seconds, before the intercept rumble and camera shake.
    /// </summary>
    [SerializeField] private float interKickSlowmoDuration = 0.05f;

    public KickButton kickButton;

    /// <summary>
    /// Last kick state applied, compared with each snapshot to detect transitions and polled by
    /// KickActionWatcher.
    /// </summary>
    public Property<KickStateValues> Property_KickState = new Property<KickStateValues>();
    /// <summary>
    /// Set by KickActionWatcher when its timer runs out; ShowKickButton does nothing while it is
    /// false.
    /// </summary>
    public bool showKickButton;
    
    public Coroutine watchKickAction;

    private PlayerItemClient _playerItem;

    /// <summary>
    /// Component whose ring is currently shown as the kick target.
    /// </summary>
    private ComponentManagerClient target;

    private Color aimColor;
    private Color ringColor;

    /// <summary>
    /// Colours come from the player's palette: the aim colour tints the aim canvas and the ring
    /// colour is applied to each new target's ring.
    /// </summary>
    public void Init(PlayerItemClient playerItem)
    {
        this._playerItem = playerItem;
        _playerItem.StateManager.GetStateMachine().OnStateChange += OnStateChange;

        aimColor = _playerItem.Player.SetupData.colorPalette.aimCanvasColor;
        ringColor = _playerItem.Player.SetupData.colorPalette.ringColor;
        kickAimCanvas.Initialize(aimColor);

        if(playerItem.Player.PlayerInput.GetId() != -1) watchKickAction = StartCoroutine(KickActionWatcher());
    }

    private void OnStateChange()
    {
    }

    private void OnDestroy()
    {
        _playerItem.StateManager.GetStateMachine().OnStateChange -= OnStateChange;
    }

    #region Update

    /// <summary>
    /// The effect is placed behind the target along the kick direction by half this object's x
    /// scale: scale 2, direction (1, 0) and target (5, 0, 5) give an effect at (4, 0, 5).
    /// </summary>
    private void StartKickAim(Vector3 position, Vector2 direction)
    {
        _playerItem.GetRumbleController().KickStartRumble();

        float offsetX = transform.localScale.x * 0.5f;
        Vector3 fxPosition = position - new Vector3(direction.x, 0, direction.y) * offsetX;

        _playerItem.PlayerFXManager.PlayKickFX(fxPosition);
        _playerItem.PlayerSoundManager.PlayKickLockedSound();

        kickAimCanvas.SetActive(true);
        kickAimCanvas.Init(position, aimMaxAngle, direction);
    }

    /// <summary>
    /// Hides the aim canvas and triggers its shot, with the end-of-kick rumble.
    /// </summary>
    private void StartShoot()
    {
        _playerItem.GetRumbleController().KickEndRumble();

        kickAimCanvas.SetActive(false);
        kickAimCanvas.Shoot();
    }

    public void Reset()
    {
        kickAimCanvas.SetActive(false);
    }
    #endregion

    #region Set State

    /// <summary>
    /// A target id that matches no known player or ball, or an unknown target type, leaves the
    /// target null.
    /// </summary>
    public void SetState(PlayerKickState playerKickState)
    {
        ComponentManagerClient targetComponentManager = null;
        
        if(playerKickState.TargetBallType == (byte)ComponentType.Player)
        {
            if(LevelManagerClient.Instance.Players.TryGetValue(playerKickState.TargetBallId, out PlayerClient player))
            {
                targetComponentManager = player.PlayerItem;
            }
            
        } else if(playerKickState.TargetBallType == (byte)ComponentType.Ball)
        {
            if(LevelManagerClient.Instance.Balls.TryGetValue(playerKickState.TargetBallId, out BallItemClient ballComponentManager))
            {
                targetComponentManager = ballComponentManager;
            }
            
        }

        PlayerState playerState = _playerItem.CurrentState();

        // In Respawn, Death or Fall, the ring and ball indicator are cleared whatever the snapshot
        // says.
        if (playerState != PlayerState.Respawn && playerState != PlayerState.Death && playerState != PlayerState.Fall)
        {
            UpdateTarget(targetComponentManager);

            // The indicator follows the target only before a kick starts, in the Null or Available
            // states this snapshot brings.
            if(targetComponentManager != null && ((KickStateValues)playerKickState.KickState == KickStateValues.Null || (KickStateValues)playerKickState.KickState == KickStateValues.Available))
            {
                _playerItem.canvas.UpdateBallIndicatorTarget(targetComponentManager.transform);
            }
            else
            {
                _playerItem.canvas.UpdateBallIndicatorTarget(null);
            }
        }
        else
        {
            UpdateTarget(null);
            _playerItem.canvas.UpdateBallIndicatorTarget(null);
        }

        KickStateValues newKickState = (KickStateValues)playerKickState.KickState;

        // Entry actions run only on a transition. If Unlocked arrives with no resolved target, the
        // aim is not started.
        if (Property_KickState.Value != newKickState)
        {
            Property_KickState.Value = newKickState;

            switch (newKickState)
            {
                case KickStateValues.Null:
                    Reset();
                    break;
                case KickStateValues.Available:
                    break;
                case KickStateValues.Dashing:
                    break;
                case KickStateValues.Unlocked:
                    if (targetComponentManager != null)
                    {
                        StartKickAim(targetComponentManager.transform.position, playerKickState.Direction);
                    }
                    break;
                case KickStateValues.Locked:
                    StartShoot();
                    break;
                case KickStateValues.Interkick:
                    break;
            }

        }

        // Runs on every snapshot, so while Unlocked the aim follows the target position, direction
        // and HitHole.
        switch (newKickState)
        {
            case KickStateValues.Available:
                break;
            case KickStateValues.Dashing:
                break;
            case KickStateValues.Unlocked:
                if (targetComponentManager != null)
                {
                    kickAimCanvas.UpdateAim(targetComponentManager.transform.position, playerKickState.Direction, playerKickState.HitHole);
                }
                break;
            case KickStateValues.Locked:
                break;
            case KickStateValues.Interkick:
                break;
        }
    }

    /// <summary>
    /// The timer starts at 15 and loses TimeData.TickRate once per frame. Entering Available adds
    /// 2, and entering Locked sets it to 25 and hides the hint again. When it reaches zero the hint
    /// is allowed and stays allowed until the next Locked.
    /// </summary>
    public IEnumerator KickActionWatcher()
    {
        KickStateValues lastKickState = Property_KickState.Value;
        float timer = 15;

        showKickButton = false;

        while (true)
        {
            if (lastKickState != Property_KickState.Value)
            {
                lastKickState = Property_KickState.Value;

                if (lastKickState == KickStateValues.Available)
                {
                    timer += 2f;
                }
                else if (lastKickState == KickStateValues.Locked)
                {
                    timer = 25;
                    showKickButton = false;
                }
            }

            // Manage Kick Button Timer
            if (timer > 0)
            {
                timer -= TimeData.TickRate;

                if (timer <= 0)
                {
                    showKickButton = true;
                }
            }

            yield return null;
        }
    }

    /// <summary>
    /// For the same target, only the ring is refreshed. For a new one, the old ring is hidden, the
    /// button is hidden if no target remains, and the new ring is shown with the ring colour.
    /// </summary>
    public void UpdateTarget(ComponentManagerClient newTarget)
    {
        if (newTarget == target)
        {
            UpdateRing();
            return;
        }

        if (target != null)
        {
            target.Ring.HideRing(ringColor);

            if (newTarget == null)
            {
                HideKickButton();
            }
        }

        target = newTarget;
        UpdateRing(true);
    }

    /// <summary>
    /// Every call while a target exists also tries to show the kick button, so the hint appears as
    /// soon as showKickButton turns true.
    /// </summary>
    private void UpdateRing(bool newTarget = false)
    {
        if (target != null)
        {
            var ring = target.Ring;
            ring.ShowRing(newTarget);

            if(newTarget)
            {
                ring.ChangeRingColor(ringColor);
            }

            ShowKickButton();
            
        }
    }

    public void ShowKickButton()
    {
        if(showKickButton)
        {
            kickButton.ShowKickButton();
        }
    }

    public void HideKickButton()
    {
        kickButton.HideKickButton();
    }

    #endregion

    #region Intercept Kick Action

    /// <summary>
    /// The work is deferred to a coroutine so the slow-motion delay can pass first.
    /// </summary>
    public void InterKick(Vector3 midPoint)
    {
        StartCoroutine(InterKickSlowMo());
    }

    /// <summary>
    /// WaitForSecondsRealtime is not scaled by Time.timeScale, so the delay holds during slow
    /// motion; the shake reuses the stun shake values from the general game data.
    /// </summary>
    private IEnumerator InterKickSlowMo()
    {
        yield return new WaitForSecondsRealtime(interKickSlowmoDuration);

        _playerItem.GetRumbleController().KickStartRumble();

        GameGeneralData gameGeneralData = GameType.Instance.gameGeneralData;
        MMCameraShakeEvent.Trigger(gameGeneralData.shakeOnStunDuration,
                                   gameGeneralData.shakeOnStunAmplitude,
                                   gameGeneralData.shakeOnStunFrequency,
                                   false);
    }
    #endregion
}
