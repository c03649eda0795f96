/*
 * Ghost pickup that, once shown, targets a player's item and can fly its model toward it with a
 * trail. Show and Hide switch the model and trail and play the spawn and haunt sounds.
 * ZoomToTarget steers the model toward the target that Show sets, so Show must run first.
 */
using DG.Tweening;
using FMODUnity;
using System.Collections;
using UnityEngine;

public class JinxGhostClient : PickableObjectClient
{
    public GameObject model;
    public PlayerItemClient target;
    public TrailRenderer trail;
    public AnimationCurve speedAlongTrack;
    public float spawnAnimationDuration;

    public float animationSpeed;
    public float rotationSpeed;

    public float maxRotSpeed = 180f;
    public float maxMagnitudedelta = 12f;

    private SoundPlayer _soundPlayer;

    public Vector3 dir;

    public EventReference spawnSound;
    public EventReference hauntSound;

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
        set
        {
            _soundPlayer = value;
        }
    }

    public static new JinxGhostClient Spawn(byte pickableId, Vector3 position, Quaternion rotation)
    {
        // Creates a copy of the jinx prefab from the data loader with identity rotation and
        // assigns its id.
        JinxGhostClient jinxGhost = Instantiate(SingletonMB<GameDataLoader>.Instance.jinxClient.GetComponent<JinxGhostClient>(), position, Quaternion.identity);
        jinxGhost.Init(pickableId);
        return jinxGhost;
    }

    public IEnumerator ZoomToTarget()
    {
        //since the lerp is a infinite one, we need a more complex approach
        Vector3 targetDir = (target.transform.position - model.transform.position).normalized;
        Vector3 heading = targetDir;
        // Loops until the model is within 0.5 units, one step per frame.
        while (Vector3.Distance(model.transform.position, target.transform.position) > .5f)
        {
            targetDir = (target.transform.position - model.transform.position).normalized;
            Debug.Log(heading);
            // The heading turns toward the current target direction rather than jumping to it, so
            // the path curves as the target moves.
            heading = Vector3.RotateTowards(heading, targetDir, maxRotSpeed, maxMagnitudedelta);
            // When the gap is shorter than one step of animationSpeed times the tick rate, the
            // model snaps onto the target, which ends the loop on the next check.
            if (Vector3.Distance(model.transform.position, target.transform.position) < animationSpeed*TimeData.TickRate)
            {
                model.transform.position = target.transform.position;
            }
            else
            {
                model.transform.Translate(heading*animationSpeed*TimeData.TickRate);
            }
            yield return null;
        }
    }

    public void SpawnAndChase(PlayerItemClient player)
    {
        
    }

    public void Show(PlayerClient player)
    {
        SoundPlayer.PlaySound(spawnSound.Guid, false);
        // Clearing before emitting prevents a streak from the ghost's previous place.
        trail.Clear();
        target = player.PlayerItem;
        model.SetActive(true);
        trail.emitting = true;
    }

    public void Hide()
    {
        SoundPlayer.PlaySound(hauntSound.Guid, false);
        model.SetActive(false);
        trail.emitting = false;
        if(target != null)
        {
            // The target's position becomes the last trail point, so the trail ends on the player.
            trail.AddPosition(target.transform.position);
        }
    }
}
