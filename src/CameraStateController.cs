/*
 * Switches the scene's views by playing named Animator states, and shakes the camera through a
 * Cinemachine shaker. While enabled it listens for DralaLioClientEvent. A close-up event points
 * closeUpCam at the given player, then plays the close-up state; full-island and no-close-up
 * events return to the island view. The static Instance lets other code reach the controller.
 */
using System.Collections;
using System.Collections.Generic;
using MoreMountains.FeedbacksForThirdParty;
using UnityEngine;
using MoreMountains.Tools;
using UnityEngine.Serialization;
using Cinemachine;
using DralaLio.BallComponent;

public class CameraStateController : MonoBehaviour, MMEventListener<DralaLioClientEvent>
{
    /// <summary>
    /// Only the first controller to Awake sets this; later ones leave it as is, and it is never
    /// cleared.
    /// </summary>
    public static CameraStateController Instance;

    [SerializeField] private string fullIslandStateName;
    [SerializeField] private string ledScreenCameraStateName;
    [SerializeField] private string playerCloseUpStateName;
    
    public MMCinemachineCameraShaker cameraShake;
    public CinemachineVirtualCamera closeUpCam;
    
    private Animator _animator;
    /// <summary>
    /// Fetched from this GameObject on first read when not already assigned; the setter can replace
    /// it.
    /// </summary>
    public Animator Animator
    {
        get
        {
            if (_animator == null) { _animator = GetComponent<Animator>(); }
            return _animator;
        }

        set
        {
            _animator = value;
        }
    }

    protected void Awake()
    {
        if (Instance == null)
        {
            Instance = this;
        }
    }
    
    /// <summary>
    /// The loop never ends, so the caller must start it with StartCoroutine and stop it explicitly.
    /// It shakes once every two seconds, the first shake after two seconds.
    /// </summary>
    public IEnumerator ConstantShake()
    {
        while (true)
        {
            yield return new WaitForSeconds(2);
            AddShake();
        }
    }

    public void AddShakeAfterDelay(float delay)
    {
        StartCoroutine(ShakeAfterDelay(delay));
    }
    
    public IEnumerator ShakeAfterDelay(float delay)
    {
        yield return new WaitForSeconds(delay);
        AddShake();
    }
    
    /// <summary>
    /// With no shaker assigned, every shake request does nothing.
    /// </summary>
    public void AddShake()
    {
        if (cameraShake != null)
        {
            cameraShake.ShakeCamera();
        }
    }

    public void SetToFullIslandCamera()
    {
        Animator.Play(fullIslandStateName);
    }

    public void SetToPlayerCloseUpCamera()
    {
        Animator.Play(playerCloseUpStateName);
    }

    public void SetPlayerForCloseUp(GameObject follow)
    {
        // Follow and LookAt both target the same transform.
        closeUpCam.Follow = follow.transform;
        closeUpCam.LookAt = follow.transform;
    }

    public void SetToLedScreenCamera()
    {
        Animator.Play(ledScreenCameraStateName);
    }

    public virtual void OnMMEvent(DralaLioClientEvent dralaLioEvent)
    {
        switch (dralaLioEvent.EventType)
        {
            case DralaLioEventTypes.PLAYER_CLOSE_UP_CAMERA:
                // Objects[0] must be a PlayerItemClient for the close-up to work.
                var player = dralaLioEvent.Objects[0] as PlayerItemClient;
                // The target is set before the state is played, so the close-up starts on the
                // right player.
                SetPlayerForCloseUp(player.gameObject);
                SetToPlayerCloseUpCamera();
                break;
            case DralaLioEventTypes.FULL_ISLAND_CAMERA:
            case DralaLioEventTypes.NO_CLOSE_UP_CURRENT_ROUND:
                SetToFullIslandCamera();
                break;
        }
    }

    /// <summary>
    /// Listening matches the enabled state, so a disabled controller ignores camera events.
    /// </summary>
    protected virtual void OnEnable()
    {
        this.MMEventStartListening<DralaLioClientEvent>();
    }

    protected virtual void OnDisable()
    {
        this.MMEventStopListening<DralaLioClientEvent>();
    }
    
}
