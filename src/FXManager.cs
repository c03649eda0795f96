/*
 * Plays visual effects for the ComponentManagerClient on the root object. While Property_Burn is
 * true it shows flames; Property_StopKicked spawns a smoke puff and a short trail; Property_Impact
 * places an impact prefab. Awake finds the manager before OnEnable subscribes, and OnDisable
 * unsubscribes, so effects fire only while active.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Lean.Pool;
using DG.Tweening;

public class FXManager : MonoBehaviour
{
    private ComponentManagerClient componentManager;
    public ParticleSystem staticJinxed;
    public ParticleSystem kickedTrailParticle;
    public float kickTrailDur=0.2f;
    public GameObject SmokePuffPrefab;
    private Coroutine trailActivation;

    //ball impact 
    public GameObject BallImpactFx;
    
    public ParticleSystem Flame;
   

    protected virtual void Awake()
    {
        DisableStaticJinxed();
        // Read from the hierarchy root, so the root must carry a ComponentManagerClient.
        componentManager = transform.root.GetComponent<ComponentManagerClient>();
        kickedTrailParticle.Stop();
    }

    protected virtual void OnEnable()
    {
        DisableStaticJinxed();
        kickedTrailParticle.Stop();
        // Each handler is registered with this as owner, which is what RemoveEvent uses in
        // OnDisable.
        componentManager.Property_Burn.AddEvent(OnBurnChanged, this);
        componentManager.Property_StopKicked.AddEvent(ActivateKickedTrail, this);
        componentManager.Property_Impact.AddEvent(SpawnImpactFx, this);
    }

    protected virtual void OnDisable()
    {
        componentManager.Property_Burn.RemoveEvent(this);
        componentManager.Property_StopKicked.RemoveEvent(this);
        componentManager.Property_Impact.RemoveEvent(this);
    }
    

    public virtual void Reset()
    {
        // trailActivation is never cleared, so once any kick has happened Reset always stops the
        // trail.
        if (trailActivation != null)
        {
            StopCoroutine(trailActivation);
            kickedTrailParticle.Stop();
        }
        
        Flame.gameObject.SetActive(false);
    }

    public void ActivateKickedTrail()
    {
        // Every kick takes one smoke puff from the Lean pool.
        LeanPool.Spawn(SmokePuffPrefab,  transform.position,Quaternion.identity);
        // A new kick restarts the timer, so rapid kicks keep the trail on until kickTrailDur after
        // the last one.
        if (trailActivation != null)
        {
            StopCoroutine(trailActivation);
        }
        trailActivation = StartCoroutine(trailActivationCoroutine(kickTrailDur));
    }

    private IEnumerator trailActivationCoroutine(float dur) {
        kickedTrailParticle.Play();
        yield return new WaitForSeconds(dur);
        kickedTrailParticle.Stop();
    }

    public void SpawnImpactFx(TransformStruct transform)
    {
        // The parameter hides the component's transform, so position and rotation come from the
        // event. The prefab is instantiated rather than pooled.
        Instantiate(BallImpactFx, transform.Position, transform.Rotation);
    }
    

    protected virtual void OnBurnChanged(bool burning)
    {
        if (burning)
        {
            Flame.gameObject.SetActive(true);
            Flame.Play();
        }
        else
        {
            // Deactivating the object hides the flame at once instead of letting the particles
            // finish.
            Flame.gameObject.SetActive(false);
        }
    }

    public void EnableStaticJinxed()
    {
        if (staticJinxed != null)
        {
            staticJinxed.gameObject.SetActive(true);
            staticJinxed.Play();
        }
    }

    public void DisableStaticJinxed() 
    {
        if (staticJinxed != null)
        {
            staticJinxed.gameObject.SetActive(false);
        }
    }
}
