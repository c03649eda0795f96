/*
 * Drives speed visuals from the manager's Property_SpeedState: two side trails, an optional speed
 * trail, a speed wave mesh and a glow. Each speed tier's colours, mesh and scroll speed come from
 * gameGeneralData. For a PlayerItemClient it also follows the state machine so immobile players
 * lose their effects. Update keeps the wave holder facing the horizontal velocity. Subscriptions
 * are added in OnEnable and removed in OnDisable.
 */
using DG.Tweening;
using UnityEngine;

public class SpeedStateEffects : MonoBehaviour
{
    [SerializeField] private ComponentManagerClient componentManager;

    public MeshRenderer ballGlow;
    public TrailRenderer trailRight, trailLeft;
    [SerializeField] private TrailRenderer speedTrail;
    public Transform speedWaveHolder;
    [SerializeField] private GameObject speedWave;

    private Renderer speedWaveRenderer;
    private MeshFilter speedWaveMeshFilter;

    private GameGeneralData gameGeneralData;
    /// <summary>
    /// The last received state, kept so it can be reapplied after HIT.
    /// </summary>
    private SpeedState speedState;

    private void Start()
    {
        gameGeneralData = SingletonMB<GameType>.Instance.gameGeneralData;
        if (speedWave != null)
        {
            speedWaveRenderer = speedWave.GetComponent<Renderer>();
        }
    }

    private void OnEnable()
    {
        var playerItemClient = componentManager as PlayerItemClient;
        // Only player managers have a state machine; balls skip this subscription.
        if (playerItemClient != null)
        {
            playerItemClient.StateManager.GetStateMachine().OnStateChange += OnStateChange;
        }
        componentManager.Property_SpeedState.AddEventAndFire(OnSpeedStateChanged, this);
    }

    private void OnDisable()
    {
        var playerItemClient = componentManager as PlayerItemClient;
        if (playerItemClient != null)
        {
            playerItemClient.StateManager.GetStateMachine().OnStateChange -= OnStateChange;
        }
        // Removed by handler here, whereas FXManager removes its handlers by owner.
        componentManager.Property_SpeedState.RemoveEvent(OnSpeedStateChanged);
    }

    private void OnStateChange()
    {
        // The cast succeeds here because only PlayerItemClient managers subscribe this handler.
        var player = componentManager as PlayerItemClient;
        // Immobile players lose all speed visuals but keep the stored state, which is applied
        // again when leaving HIT for another state; the glow comes back when leaving IMMOBILE.
        if (player.StateManager.GetStateMachine().CurrentState == PlayerState.IMMOBILE)
        {
            ballGlow.enabled = false;
            speedWave.SetActive(false);
            trailRight.emitting = false;
            trailLeft.emitting = false;
            if (speedTrail != null)
            {
                speedTrail.emitting = false;
            }
        }
        else if (player.StateManager.GetStateMachine().PreviousState == PlayerState.HIT)
        {
            UpdateSpeedWaveColors(speedState);
        }
        // This check is separate from the branch above, so leaving IMMOBILE restores the glow
        // whatever the new state is.
        if (player.StateManager.GetStateMachine().PreviousState == PlayerState.IMMOBILE)
        {
            ballGlow.enabled = true;
        }

    }

    private void OnSpeedStateChanged(SpeedState speedState)
    {
        this.speedState = speedState;
        UpdateSpeedWaveColors(speedState);
    }

    private void Update()
    {
        RotateWaveHolder();
    }

    private void RotateWaveHolder()
    {
        if (speedWaveHolder == null){ return; }

        // A zero velocity normalizes to the zero vector. SignedAngle then returns 0, so the holder
        // faces local forward.
        var moveDir = (componentManager.CurrentVelocity).normalized;
        var moveDirXZ = new Vector2(moveDir.x,moveDir.z);

        // Calcul l'angle entre l'axe z et la direction cible
        var signedAngle = Vector2.SignedAngle(Vector2.up, moveDirXZ);

        // Applique cet angle à la rotation de l'objet
        speedWaveHolder.localRotation = Quaternion.Euler(0, -signedAngle, 0);
    }

    private void UpdateSpeedWaveColors(SpeedState state)
    {
        // NOT_RAPID turns the wave and trails off and returns before any tier lookup.
        if (state == SpeedState.NOT_RAPID)
        {
            speedWave.SetActive(false);
            trailRight.emitting = false;
            trailLeft.emitting = false;
            if (speedTrail != null)
            {
                speedTrail.emitting = false;
            }
            return;
        }

        trailRight.emitting = true;
        trailLeft.emitting = true;
        if (speedTrail != null)
        {
            speedTrail.emitting = true;
        }
        speedWave.SetActive(true);

        // The tier indexes gameGeneralData's arrays (MID 0, HIGH 1, MID_RAPID 2, RAPID 3), so each
        // array needs at least four entries. Any other state leaves the trails emitting with their
        // previous colours.
        switch (state)
        {
            case SpeedState.MID:
                SetTrailAndWave(0);
                return;
            case SpeedState.HIGH:
                SetTrailAndWave(1);
                return;
            case SpeedState.MID_RAPID:
                SetTrailAndWave(2);
                return;
            case SpeedState.RAPID:
                SetTrailAndWave(3);
                return;
        }
    }

    /// <summary>
    /// The renderer, mesh filter and game data are fetched lazily because this can run from
    /// OnEnable before Start has cached them.
    /// </summary>
    private void SetTrailAndWave(int tier)
    {
        if (gameGeneralData == null)
        {
            gameGeneralData = SingletonMB<GameType>.Instance.gameGeneralData;
        }

        if (speedWave != null)
        {
            if (speedWaveRenderer == null)
            {
                speedWaveRenderer = speedWave.GetComponent<Renderer>();
            }

            if (speedWaveMeshFilter == null)
            {
                speedWaveMeshFilter = speedWave.GetComponent<MeshFilter>();
            }
        }

        if (speedTrail != null)
        {
            speedTrail.material.SetColor("_Color", gameGeneralData.speedWaveColors[tier]);
        }
        
        // Renderer.material returns this renderer's own material instance, so the changes below
        // affect only this wave.
        var mat = speedWaveRenderer.material;

        trailLeft.startColor = gameGeneralData.speedTrailColors[tier];
        trailLeft.endColor = gameGeneralData.speedTrailColors[tier];
        trailRight.startColor = gameGeneralData.speedTrailColors[tier];
        trailRight.endColor = gameGeneralData.speedTrailColors[tier];

        speedWaveMeshFilter.mesh = gameGeneralData.speedWaveMeshes[tier];
        // These property names must match those exposed by the wave's shader.
        mat.SetColor("Color_68D2D97F", gameGeneralData.speedWaveColors[tier]);
        mat.SetFloat("Vector1_Speed", gameGeneralData.speedWaveScrollSpeeds[tier]);
        mat.SetColor("_EmissionColor", gameGeneralData.speedWaveEmission[tier]);
    }    
}
