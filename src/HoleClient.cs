/*
 * Client-side view of one hole. On Start it registers itself in the level manager's Holes table
 * under Id, loads game data and starts its signaler unblocked; Remove undoes the registration and
 * hides the object. The other methods play the hole's visual and sound feedback, and the
 * signaler's shield state gates the score effect. AnimateFall reads camera settings from the data
 * loaded in Start, so Start must have run first.
 */
using System;
using DG.Tweening;
using FMOD.Studio;
using FMODUnity;
using MoreMountains.Feedbacks;
using MoreMountains.Tools;
using UnityEngine;

public class HoleClient : MonoBehaviour
{
    public byte Id;
    public bool isBlackHole;
    public Animator rippleAnimator;

    private Animator triggerAnimator;

    public ParticleSystem splash;
    public GameObject flag;
    public GameObject goalHighlight;
    public GameObject holeBlocker;

    [SerializeField]
    private HoleSignaler signaler;

    [ObsoleteAttribute]
    public string holeSoundEvent = "";

    public string holeParameterValidityName = "";

    private LevelManagerClient levelManager;
    private GameGeneralData data;

    private SoundPlayer _soundPlayer;

    private PARAMETER_ID holeValidityId;

    /// <summary>
    /// Resolves the SoundPlayer on this object on first use and caches it.
    /// </summary>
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

    [ObsoleteAttribute]
    public void Start()
    {
        // Binds the validity parameter to the hole sound event and stores its id for PlaySound in
        // AnimateFall.
        SoundPlayer.LinkEventWithParameter(holeSoundEvent, holeParameterValidityName, ref holeValidityId);

        levelManager = SingletonMB<LevelManagerClient>.Instance;
        levelManager.Holes[Id] = this;
        data = SingletonMB<GameType>.Instance.gameGeneralData;

        signaler.Init(false);
    }

    public void Tick()
    {

    }

    public void Init()
    {

    }

    public BrunoMikoski.AnimationSequencer.AnimationSequencerController onScoreSequencer;

    public GameObject circleHolder;
    public void PlayOnScoreSequencer()
    {
        // No score effect while the hole is shielded.
        if (signaler.shieldActive)
        {
            return;
        }
        circleHolder.transform.localScale = Vector3.one;
        onScoreSequencer.Play();
    }

    public void ShowFlag(bool show)
    {
        if (show)
        {
            flag.SetActive(true);
            flag.transform.localScale = new Vector3(0.2f, 0.2f, 0.2f);
            // Pops the flag from 0.2 to 0.57 scale with an elastic ease over 1.2 seconds; hiding
            // only shrinks it to zero and leaves it active.
            flag.transform.DOScale(0.57f, 1.2f).SetEase(Ease.OutElastic);
        }
        else
        {
            flag.transform.DOScale(0f, 0.3f);
        }
    }

    public void BlinkHole(byte blinkCount)
    {
        // Each loop is one fade direction, so 4 loops fade out, in, out and in and end opaque,
        // while an odd count ends faded.
        goalHighlight.GetComponentInChildren<MeshRenderer>().material.DOFade(0, 0.1f).SetEase(Ease.Flash)
            .SetLoops(blinkCount, LoopType.Yoyo);
    }

    public void GoalHighlight(bool show)
    {
        goalHighlight.SetActive(show);
        if (show)
        {
            goalHighlight.transform.DOScale(1f, 0.3f).From(0f);
        }
    }

    public void BlockHole(bool value)
    {
        signaler.ToggleBlock(value);
    }

    public void HideHoleIndicator()
    {
        circleHolder.gameObject.SetActive(false);
        Debug.Log("cache éeee");
    }

    public void Remove()
    {
        // Removes the entry by Id, the same key set in Start.
        levelManager.Holes.Remove(Id);
        gameObject.SetActive(false);
    }

    [ObsoleteAttribute]
    public void AnimateFall(bool cameraEvent, bool soundEvent)
    {
        if (cameraEvent)
        {
            MMCameraZoomEvent.Trigger(MMCameraZoomModes.For, data.zoomFOV, data.zoomtransitionDuration, data.zoomDuration);
            MMCameraShakeEvent.Trigger(data.shakeOnKillDuration, data.shakeOnKillAmplitude, data.shakeOnKillFrequency);
        }

        SoundPlayer.PlaySound(holeSoundEvent, ref holeValidityId, soundEvent, 0f, 1f);

        // Black holes skip the splash and the score effect.
        if (!isBlackHole)
        {
            splash?.Play();
            PlayOnScoreSequencer();
        }
    }

    public Animator GetTriggerAnimator()
    {
        if (triggerAnimator == null)
        {
            triggerAnimator = GetComponent<Animator>();
        }
        return triggerAnimator;
    }
}
