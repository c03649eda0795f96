/*
 * Drives one crowd spectator. Setup places it at a location with a small random offset, a random
 * skin and a random idle clip. Each frame it turns toward its target, and cheers run on a
 * coroutine that ends in a new idle. Clips are swapped through an AnimatorOverrideController
 * created lazily from the Animator, while playback goes through the ShaderMeshAnimator.
 * currentCoroutine holds the one running cheer, and a new cheer or an idle stops it.
 */
using System.Collections;
using System.Collections.Generic;
using FSG.MeshAnimator;
using FSG.MeshAnimator.ShaderAnimated;
using UnityEngine;
using UnityEngine.SubsystemsImplementation;
using UnityEngine.SceneManagement;
using System.Linq;
using System;
using Object = UnityEngine.Object;


public class Spectator : MonoBehaviour
{
    private enum SpectatorsState
    {
        Neutral,
        Celebrating,
        Sad
    }

    // the location the spectator stands at
    [SerializeField] private SpectatorLocation homeLocation;
    
    // mesh animator cached reference
    [SerializeField] private ShaderMeshAnimator spectatorMeshAnimator;

    // the current target of which the spectator is watching
    [SerializeField] private Transform currentTarget;

    // spectator mesh renderer reference
    [SerializeField] private MeshRenderer body;

    // his texture
    private Texture texture;

    // his favourite
    [SerializeField] PlayerItemClient favourite;
    [SerializeField] private SpectatorsData data;

    // his other stuff
    [SerializeField] private float maxTurnSpeed;
    [SerializeField] private Face face;
    [SerializeField] private List<string> cheerAnimationnames = new List<string>();

    private SpectatorsState currentState;

    [SerializeField] private Animator animator;
    private AnimatorOverrideController animatorOverrideController;



    [Header("props")]
    
    // reference to the props to give to the spectators
    [SerializeField] List<GameObject> handProps;
    
    // 0 - 100
    [SerializeField] float handPropChance;


    [SerializeField] private Transform armature;
    [SerializeField] private Transform propHolder;

    [SerializeField] private GameObject testProp;

    private Coroutine currentCoroutine = null;
    /// <summary>
    /// Setup can run before Start and already build the override through
    /// GetAnimatorOverrideController; the null check keeps that instance instead of wrapping it
    /// again.
    /// </summary>
    private void Start()
    {
        if (animator == null)
        {
            animator = GetComponent<Animator>();
        }

        if (animatorOverrideController == null)
        {
            // Override animator controller
            animatorOverrideController = new AnimatorOverrideController(animator.runtimeAnimatorController);
            animator.runtimeAnimatorController = animatorOverrideController;
        }

       
    }

    private void Update()
    {
        lookAtTarget();
    }


    [ContextMenu("add test prop")]
    public void TestAddProp(){
    }

    /// <summary>
    /// The angle is measured in the XZ plane with z as the 2D y axis. Counterclockwise SignedAngle
    /// is negated into Unity's clockwise yaw. A target straight along +x gives rel (1,0), angle -90
    /// and yaw 90, which faces +x.
    /// </summary>
    private void lookAtTarget()
    {
        if (currentTarget != null)
        {
            Vector2 targetRelative = new Vector2(currentTarget.position.x - transform.position.x
                , currentTarget.position.z - transform.position.z);

            // This gives me the angle between the 2 points, but it needs to be in the coordinate space of
            // vector2.up for the localRotation, so we need to adjust it
            float targetAngle = Vector2.SignedAngle(Vector2.up, targetRelative);

            //------------turn slowly towards targetRot-------------------------//

            Vector3 localEulerAngles = transform.localEulerAngles;

            float currentRotation = localEulerAngles.y;

            // DeltaAngle returns the shortest signed gap from the desired yaw to the current one,
            // in -180..180. The turn moves against its sign by at most maxTurnSpeed * deltaTime
            // per frame.
            float deltaAngleWithTarget = Mathf.DeltaAngle(-targetAngle, currentRotation);
            float newRotation = 0;
            // With maxTurnSpeed 90 and deltaTime 0.02, the limit is 1.8 degrees. From yaw 0 toward
            // 90 the delta is -90, so the new yaw is 1.8. Gaps within the limit snap exactly to
            // the target.
            if (Mathf.Abs(deltaAngleWithTarget) > maxTurnSpeed * Time.deltaTime)
            {
                // max rotation speed
                newRotation = currentRotation + maxTurnSpeed * Time.deltaTime * -Mathf.Sign(deltaAngleWithTarget);
            }
            else
            {
                newRotation = -targetAngle;
            }

            localEulerAngles.y = newRotation;
            
            transform.localEulerAngles = localEulerAngles;
        }
    }

    
// snap to targetRot
    private void LookAtTargetInstant()
    {
        if (currentTarget == null)
            return;

        Vector2 targetRelative = new Vector2(currentTarget.position.x - transform.position.x
            , currentTarget.position.z - transform.position.z);

        // This gives me the angle between the 2 points, but it needs to be in the coordinate space of
        // vector2.up for the localRotation, so we need to adjust it
        float targetAngle = Vector2.SignedAngle(Vector2.up, targetRelative);
        

        Vector3 localEulerAngles = transform.localEulerAngles;
        localEulerAngles.y = -targetAngle;
        transform.localEulerAngles = localEulerAngles;
    }
    
    /// <summary>
    /// Every retarget also starts a cheer of roughly 2 seconds, even when the turn is gradual.
    /// </summary>
    public void SetTarget(Transform t, bool snapToLookat = true)
    {
        currentTarget = t;
        Cheer(2);
        
        if (snapToLookat)
            LookAtTargetInstant();
    }

    public void SetFavourite(PlayerItemClient player)
    {
        favourite = player;
        // No snap here, so the spectator turns toward the favourite gradually (Update drives
        // lookAtTarget).
        SetTarget(player.transform, false);
    }

    /// <summary>
    /// A null home is ignored. The position gets up to 0.1 units of random jitter in x and z so
    /// neighbours don't align exactly, and the rotation is copied from the home.
    /// </summary>
    public void SetHome(SpectatorLocation home)
    {
        if (home != null)
        {
            homeLocation = home;
            transform.position = home.transform.position +
                                 new Vector3(UnityEngine.Random.Range(-0.1f, 0.1f), 0,
                                     UnityEngine.Random.Range(-0.1f, 0.1f));
            transform.rotation = home.transform.rotation;

            // No crossfade, so the new idle starts at once. NewIdle also stops any running cheer
            // coroutine.
            NewIdle(false);
        }
    }

    public void SetColor(Color c)
    {
        StartCoroutine(SetColorNextFrame(c));
    }

    /// <summary>
    /// The colour is applied one frame late through a property block. Reading the current block
    /// first keeps other overrides already set on the renderer.
    /// </summary>
    IEnumerator SetColorNextFrame(Color c)
    {
        yield return null;
        MaterialPropertyBlock block = new MaterialPropertyBlock();
        body.GetPropertyBlock(block);
        block.SetColor("_BandColor", c);
        body.SetPropertyBlock(block);
    }

    /// <summary>
    /// handPropChance is a 0-100 percentage; 25 gives about one spectator in four a hand prop.
    /// handProps must be non-empty whenever the roll succeeds.
    /// </summary>
    public void GenerateProps(){
        if (UnityEngine.Random.Range(0f, 100f) < handPropChance)
        {
            Instantiate(handProps[UnityEngine.Random.Range(0, handProps.Count)], propHolder);
        }
    }


    public void Setup(SpectatorLocation home)
    {
        // pick random skin
        SetHome(home);
        getRandomSkin();
        

    }

    private void ChangeSpectatorStateTo(SpectatorsState newState)
    {
        switch (newState)
        {
            case SpectatorsState.Neutral:
            {
                animator.SetBool("Cheering", false);
            }
                break;
            case SpectatorsState.Celebrating:
            {
                animator.SetBool("Cheering", true);
            }
                break;
            case SpectatorsState.Sad:
                break;
        }
    }

    

    
    /// <summary>
    /// A random start delay of 0-0.4 seconds and a duration scaled by 0.8-1.2 keep a crowd out of
    /// sync; dur 2 lasts 1.6-2.4 seconds. Any earlier cheer is stopped first.
    /// </summary>
    public void Cheer(float dur = 2f)
    {
        if (currentCoroutine != null)
        {
            StopCoroutine(currentCoroutine);
        }
        currentCoroutine = StartCoroutine(CheerWithDelay(UnityEngine.Random.Range(0, .4f), dur *UnityEngine.Random.Range(0.8f,1.2f)));
    }

    #region ANIMATION MANAGEMENT

    /// <summary>
    /// Creates the override controller on first use and installs it on the Animator, so clip swaps
    /// work even before Start.
    /// </summary>
    AnimatorOverrideController GetAnimatorOverrideController()
    {
        if (animator == null)
        {
            animator = GetComponent<Animator>();
        }

        if (animatorOverrideController == null)
        {
            // Override animator controller
            animatorOverrideController = new AnimatorOverrideController(animator.runtimeAnimatorController);
            animator.runtimeAnimatorController = animatorOverrideController;
        }

        return animatorOverrideController;
    }

    /// <summary>
    /// Puts a random clip into the override's Idle slot, then plays it.
    /// </summary>
    void NewIdle(bool crossfade = true)
    {
        GetAnimatorOverrideController()["Idle"] = data.GetRandomIdleClip();
        Idle(crossfade);
    }

    void Idle(bool crossfade = true)
    {
        if (crossfade)
            spectatorMeshAnimator.Crossfade("Idle", .24f);
        else
            spectatorMeshAnimator.Play("Idle");
        
        // When reached from the end of CheerWithDelay, this stops that same coroutine, which has
        // no steps left.
        if (currentCoroutine != null)
        {
            StopCoroutine(currentCoroutine);
        }
    }

    IEnumerator IdleCoroutine()
    {
        animator.SetBool("CheerBool", false);
        float idleWaitTime = animator.GetCurrentAnimatorClipInfo(0)[0].clip.length;
        yield return new WaitForSeconds(idleWaitTime * 4);
        Idle();
    }

    IEnumerator CheerWithDelay(float delay, float duration = 2.5f)
    {
        // The cheer clip is swapped before the delay. The played state name is picked from
        // cheerAnimationnames, which must not be empty.
        GetAnimatorOverrideController()["Cheer"] = data.GetRandomCheerClip();
        yield return new WaitForSeconds(delay);
        int cheerid = UnityEngine.Random.Range(0, cheerAnimationnames.Count);
        string cheerName = cheerAnimationnames[cheerid];
        spectatorMeshAnimator.Crossfade(cheerName, .25f);
        yield return new WaitForSeconds(duration);
       NewIdle();
    }

    void BeSad()
    {
        animator.SetTrigger("Sad");
    }

    #endregion

    /// <summary>
    /// Accessing material gives this renderer its own material instance, so the skin doesn't spread
    /// to spectators sharing the asset.
    /// </summary>
    public void ChangeSkin(Texture newSkin)
    {
        texture = newSkin;
        body.material.SetTexture("_MainTex", texture);
    }

    public void getRandomSkin()
    {
        // data.spectatorSkins must be non-empty, or the index lookup throws.
        int newSkinIndex = UnityEngine.Random.Range(0, data.spectatorSkins.Count);

        ChangeSkin(data.spectatorSkins[newSkinIndex].texture);
    }
}
