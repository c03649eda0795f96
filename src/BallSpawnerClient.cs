/*
 * Plays one spawner's client-side spawn effect: an optional spawn-alert event, a callback telling
 * subscribers what is being loaded, a load-then-fire shader animation with a glowing pad, and a
 * sound. StartBallSpawn and StartPlayerSpawn follow the same order of steps. Both restart the
 * single shader coroutine, so a spawn that arrives during a running one cancels it and starts
 * over. When the sequence runs to the end it calls ballsInTube.EndSpawn. Start runs the sequence
 * once when the scene starts.
 */
using System.Collections;
using System.Collections.Generic;
using FMODUnity;
using FSG.MeshAnimator;
using UnityEngine;

public class BallSpawnerClient : MonoBehaviour
{
    /// <summary>
    /// BallSpawnerManagerClient uses this as the dictionary key. Two spawners with the same Id
    /// leave only the later one reachable.
    /// </summary>
    public byte Id;
    public BallInTube ballsInTube;
    public Animator animator;
    private string spawnAnimName = "Spawn";
    private string despawnAnimName = "Despawn";
    [SerializeField] private string loadAnimName;
    [SerializeField] private float loadAnimTime;
    [SerializeField] private string fireAnimName;
    [SerializeField] private float fireAnimTime;
    public MeshAnimatorBase shaderAnimator;
    public Transform preSpawnPoint;
    public GameObject spawnAlertHook;
    public float rotForSpawnAlert;
    public bool overrideRot;
    public bool enableSpawnAlert;
    public delegate void SpawnBallEvent(PreSpawnBallType type, Color color = default);

    public SpawnBallEvent OnLoadBall;

    public delegate void SpawnPlayerEvent(PlayerItemClient player);

    public SpawnPlayerEvent OnLoadPlayer;

    private Coroutine spawningCoroutine;

    [ColorUsage(true, true)] 
    public Color padColorOn;
    
    [ColorUsage(true, true)] 
    public Color padColorOff;

    [EventRef]
    public string spawnSoundEvent = "";

    private SoundPlayer _soundPlayer;
    
    void Start()
    {
        StartSpawnAnimShader();
        // This overrides a false value set in the inspector. Only a DisableSpawnAlert call after
        // Start keeps alerts off.
        enableSpawnAlert = true;
    }

    public void SetGlowPadColor(Color color)
    {
        // The current block is read first so that other per-renderer overrides survive and only
        // _PadColor changes.
        MaterialPropertyBlock materialPropertyBlock = new MaterialPropertyBlock();
        shaderAnimator.meshRenderer.GetPropertyBlock(materialPropertyBlock);
        materialPropertyBlock.SetColor("_PadColor", color);
        shaderAnimator.meshRenderer.SetPropertyBlock(materialPropertyBlock);
    }

    public SoundPlayer SoundPlayer
    {
        get
        {
            if (_soundPlayer == null)
            {
                _soundPlayer = GetComponent<SoundPlayer>();
            }
            return _soundPlayer;
        }
        set { _soundPlayer = value; }
    }

    public void EndSpawn(string s)
    {
        EndSpawn();
    }

    public void EndSpawn()
    {
        ballsInTube.EndSpawn();
    }

    public void StopSpawn()
    {
        // Clearing a pending Spawn trigger stops the Animator from re-entering the spawn state
        // right after it is forced to Idle.
        animator.ResetTrigger(spawnAnimName);
        animator.Play("Idle");
    }

    private IEnumerator SpawnShaderAnim()
    {
        shaderAnimator.Play(loadAnimName);
        SetGlowPadColor(padColorOn);
        yield return new WaitForSeconds(loadAnimTime);
        shaderAnimator.Play(fireAnimName);
        // The pad turns off 0.3 s before the fire animation ends, so the total fire wait is still
        // fireAnimTime. For example, with fireAnimTime 1.0 the pad goes off at 0.7 s and the
        // shader pauses at 1.0 s.
        yield return new WaitForSeconds(fireAnimTime-0.3f);
        SetGlowPadColor(padColorOff);
        yield return new WaitForSeconds(0.3f);
        shaderAnimator.Pause();
        EndSpawn();
    }

    private void StartSpawnAnimShader()
    {
        // spawningCoroutine is never set back to null, so after the first start this branch runs
        // on every later start. The interrupted run never reaches its EndSpawn call, and the
        // shader is rewound so the new run plays from its first frame.
        if (spawningCoroutine != null)
        {
            StopCoroutine(spawningCoroutine);
            shaderAnimator.RestartAnim();
            shaderAnimator.Pause();
        }

        spawningCoroutine = StartCoroutine(SpawnShaderAnim());
    }

    public void StartBallSpawn(PreSpawnBallType preSpawnBallType, Color color)
    {
        // The player variant below also passes player.Id. Both variants take position and rotation
        // from the hook and the rotForSpawnAlert/overrideRot settings.
        if (enableSpawnAlert)
            DralaLioClientEvent.Trigger(DralaLioEventTypes.SpawnAlertPreEffect,
                spawnAlertHook.transform.position, rotForSpawnAlert, overrideRot);
        // Subscribers are told what is loading before the shader restarts and the sound plays.
        InvokeOnBallLoad(preSpawnBallType, color);
        StartSpawnAnimShader();
        SoundPlayer.PlaySound(spawnSoundEvent);
    }

    public void PlayFireIfLoaded(string animName)
    {
        Debug.Log("palyed" + animName);
    }

    public void StartPlayerSpawn(PlayerItemClient player)
    {
        if (enableSpawnAlert)
            DralaLioClientEvent.Trigger(DralaLioEventTypes.SpawnAlertPlayerEffect, player.Id,
                spawnAlertHook.transform.position, rotForSpawnAlert, overrideRot);
        InvokeOnPlayerLoad(player);
        // The player is moved after the OnLoadPlayer handlers run, so those handlers still see the
        // player at its old position.
        player.transform.position = preSpawnPoint.position;
        StartSpawnAnimShader();
        SoundPlayer.PlaySound(spawnSoundEvent);
    }

    public void InvokeOnBallLoad(PreSpawnBallType type, Color color = default)
    {
        // With no subscribers this does nothing.
        if (OnLoadBall != null)
            OnLoadBall(type, color);
    }

    public void InvokeOnPlayerLoad(PlayerItemClient player)
    {
        if (OnLoadPlayer != null)
            OnLoadPlayer(player);
    }
}
