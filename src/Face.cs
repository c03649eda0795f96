/*
 * Drives a character's face by swapping eye and mouth textures on the first material of
 * faceRenderer, using named texture-id pairs from expressionSet that are looked up in faceBank.
 * ChangeExpression sets the lasting base expression, and FlashExpression shows another pair for a
 * set time before returning to that base. A looping coroutine blinks the eyes at random intervals
 * and then restores the base, skipping blinks while a flash runs. When a PlayerItemClient is found
 * among the parents, its state changes choose the base expression. Awake has to run before any
 * expression call, since it fetches the material and fills the set.
 */
using MoreMountains.Feedbacks;
using System;
using System.Collections;
using UnityEngine;

public class Face : MonoBehaviour
{


    public FaceBank faceBank;
    public StringFaceDictionary expressionSet = new StringFaceDictionary();
    public Renderer faceRenderer;
    public bool canBlink;
    public float blinkDur;

    public float mult = 1.3f;
    /// <summary>
    /// These are the random wait bounds, in seconds, for BlinkFreqManager; with the defaults a
    /// blink starts 1.3 to 8 seconds after the previous one ends.
    /// </summary>
    [SerializeField] private float minTimeBetweenBlinks = 1.3f;
    [SerializeField] private float maxTimeBetweenBlinks = 8f;
    public float blinkChancePerSecond;

    /// <summary>
    /// The getter looks up the component with GetComponentInParent on first read and caches it;
    /// while none is found, each read searches again.
    /// </summary>
    public PlayerItemClient playerItem
    {
        get
        {
            if (_playerItem == null)
            {
                _playerItem = GetComponentInParent<PlayerItemClient>();
            }
            return _playerItem;
        }
        set
        {
            _playerItem = value;
        }
    }

    private PlayerItemClient _playerItem;
    /// <summary>
    /// Holds the key of the last expression set by ChangeExpression, which blinks and flashes
    /// return to; it is null until Awake sets smile.
    /// </summary>
    private string baseExpression;

    /// <summary>
    /// Renderer.materials returns this renderer's own material instances, so the texture changes do
    /// not affect other renderers.
    /// </summary>
    private Material faceMat;
    private Material eyeMat;
    private Material mouthMat;

    private Coroutine blinkFreqManagerCoroutine;
    private Coroutine blinkRoutine;
    /// <summary>
    /// Non-null only while a flash runs; BlinkFreqManager reads it to hold blinks back.
    /// </summary>
    private Coroutine flashExpressionRoutine;
    private float realChance;

    private void SetDefaultExpressions()
    {
        // The strings are the eye and mouth texture ids: blink keeps a smiling mouth, and ko pairs
        // its own eyes with a scared mouth.
        expressionSet.Add("openSmile", new FacialExpression("Smiling_01", "Smiling_02"));
        expressionSet.Add("smile", new FacialExpression("Smiling_01", "Smiling_01"));
        expressionSet.Add("scared", new FacialExpression("Scared_01", "Scared_02"));
        expressionSet.Add("angry", new FacialExpression("Angry_01", "Angry_01"));
        expressionSet.Add("ko", new FacialExpression("Ko_01", "Scared_02"));
        expressionSet.Add("blink", new FacialExpression("Blinking_02", "Smiling_01"));
    }

    private void Awake()
    {
        faceMat = faceRenderer.materials[0];
        SetDefaultExpressions();
        ChangeExpression("smile");
        // Awake runs before OnEnable, and both start the loop only when the handle is null, so the
        // first enable does not start a second loop.
        if (blinkFreqManagerCoroutine == null)
        {
            blinkFreqManagerCoroutine = StartCoroutine(BlinkFreqManager());
        }
    }


    private void OnEnable()
    {

        if (blinkFreqManagerCoroutine == null)
        {
            blinkFreqManagerCoroutine = StartCoroutine(BlinkFreqManager());
        }

        ChangeExpression("smile");

        if (playerItem != null)
        {
            // The subscription depends on finding a PlayerItemClient at enable time; one added
            // later is only picked up on the next enable.
            playerItem.StateManager.GetStateMachine().OnStateChange += OnStateChange;
        }
    }

    private void OnDisable()
    {
        if (blinkFreqManagerCoroutine != null)
        {
            StopCoroutine(blinkFreqManagerCoroutine);
            blinkFreqManagerCoroutine = null;
        }
        // A flash stops with the object, so it no longer holds the blinks back.
        flashExpressionRoutine = null;

        if (playerItem != null)
        {
            playerItem.StateManager.GetStateMachine().OnStateChange -= OnStateChange;
        }


    }

    public void ModifyExpression()
    {
    }

    [ContextMenu("FlashAngry")]
    public void FlashAngry()
    {
        FlashExpression("angry", 3f);
    }
    [ContextMenu("ChangeAngry")]
    public void ChangeAngry()
    {
        ChangeExpression("angry");
    }

    [ContextMenu("ChangeScared")]
    public void ChangeScared()
    {
        ChangeExpression("scared");
    }

    public void FlashExpression(string expressionId, float duration)
    {

        // Both checks run before any coroutine starts, so an invalid id throws without changing
        // the face or the running flash.
        if (!expressionSet.ContainsKey(expressionId))
        {
            throw new Exception("expression:" + expressionId + " doesn't exist in set");
        }

        FacialExpression expr = expressionSet[expressionId];

        if (faceBank.eyesTextures.ContainsKey(expr.EyeID()) && faceBank.mouthTextures.ContainsKey(expr.MouthID()))
        {
            // Only one flash runs at a time: a new flash stops the old one and counts its own
            // duration from now.
            if (flashExpressionRoutine != null)
            {
                StopCoroutine(flashExpressionRoutine);
            }
            flashExpressionRoutine = StartCoroutine(FlashExpr(expr, duration));
        }
        else
        {
            throw new Exception("Eye Or Mouth Id Missing");
        }

    }

    private IEnumerator BlinkFreqManager()
    {
        realChance = blinkChancePerSecond;

        while (true)
        {
            float waitDuration = UnityEngine.Random.Range(minTimeBetweenBlinks, maxTimeBetweenBlinks);
            yield return new WaitForSeconds(waitDuration);
            // No blink while a flashed expression shows, so the flash keeps its whole duration.
            if (flashExpressionRoutine == null)
            {
                // Yielding the started coroutine waits for the blink to finish before the next
                // random wait begins.
                yield return StartCoroutine(BlinkCoroutine());
            }
        }
    }

    private IEnumerator BlinkCoroutine()
    {
        canBlink = false;
        // Only the eye texture changes, so the current mouth stays.
        faceMat.SetTexture("_Eyes", faceBank.GetEyes("Blinking_02"));
        yield return new WaitForSeconds(blinkDur);
        ChangeExpression(baseExpression);
    }

    private IEnumerator FlashExpr(FacialExpression expression, float duration)
    {
        SetTexturesfor(expression);
        yield return new WaitForSeconds(duration);
        // The base is read after the wait, so a ChangeExpression made during the flash decides
        // what is restored. For example, flashing angry for 3 s from smile, a change to ko at 1 s
        // shows ko at once and ko again at 3 s.
        SetTexturesfor(expressionSet[baseExpression]);
        flashExpressionRoutine = null;
    }

    public void ChangeExpression(string expressionId)
    {

        if (!expressionSet.ContainsKey(expressionId))
        {
            throw new Exception("expression:" + expressionId + " doesn't exist in set");
        }

        FacialExpression expr = expressionSet[expressionId];

        if (faceBank.eyesTextures.ContainsKey(expr.EyeID()) && faceBank.mouthTextures.ContainsKey(expr.MouthID()))
        {
            // The base is updated only after both texture ids are confirmed, so a failed call
            // keeps the previous base.
            baseExpression = expressionId;
            SetTexturesfor(expr);
        }
        else
        {
            throw new Exception("Eye Or Mouth Id Missing");
        }

    }

    private void SetTexturesfor(FacialExpression expr)
    {
        faceMat.SetTexture("_Eyes", faceBank.GetEyes(expr.EyeID()));
        faceMat.SetTexture("_Mouth", faceBank.GetMouth(expr.MouthID()));
    }

    private void OnStateChange()
    {
        // RagDolled and KORecovery share ko, and Idle and Invincible share smile; Dead, Respawning
        // and any other state leave the face as it is.
        switch (playerItem.CurrentState())
        {
            case PlayerState.Idle:
                ChangeExpression("smile");
                break;
            case PlayerState.Invincible:
                ChangeExpression("smile");
                break;
            case PlayerState.RagDolled:
            case PlayerState.KORecovery:
                ChangeExpression("ko");
                break;
            case PlayerState.KORecoveryFall:
                ChangeExpression("scared");
                break;
            case PlayerState.Shocked:
                ChangeExpression("angry");
                break;
            case PlayerState.Stunned:
                ChangeExpression("angry");
                break;
            case PlayerState.Dead:
                break;
            case PlayerState.Respawning:
                break;
            default:
                break;
        }
    }
}
