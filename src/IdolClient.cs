/*
 * Idol pickup that spins its model once initialised and follows pickup, drop and mute events to
 * drive a timer.
 */
using DG.Tweening;
using MoreMountains.Tools;
using UnityEngine;

/// <summary>
/// Spinning idol pickup that tracks whether it is held through dralalio events.
/// </summary>
public class IdolClient : PickableObjectClient, MMEventListener<DralaLioClientEvent>
{
    [SerializeField]
    private GameObject modelHolder;

    public bool picked;

    public float t;

    private SoundPlayer _soundPlayer;

    public FMODUnity.EventReference idolSound;
    public bool mute;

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

    public static new IdolClient Spawn(byte pickableId, Vector3 position, Quaternion rotation)
    {
        var idolPrefab = SingletonMB<GameDataLoader>.Instance.idolClient;
        Debug.Log(idolPrefab.name);
        // The idol is created with identity rotation, then given its pickable id and its spin.
        IdolClient idol = Instantiate(idolPrefab.GetComponent<IdolClient>(), position, Quaternion.identity);
        idol.Init(pickableId);
        return idol;
    }

    protected override void Init(byte pickableId)
    {
        base.Init(pickableId);
        // One full turn every 4 seconds at constant speed, looping without end.
        modelHolder.transform.DORotate(new Vector3(0,360,0),4f,RotateMode.FastBeyond360).SetEase(Ease.Linear).SetLoops(-1);
    }

    public void Update()
    {
        // While held and not muted, t cycles from 0 to about 0.5 seconds; otherwise it keeps
        // growing from its last reset.
        if (t >= 0.5f && picked && !mute) t = 0;
        t += Time.deltaTime;
    }

    public void OnMMEvent(DralaLioClientEvent dralaLioEvent)
    {
        switch (dralaLioEvent.EventType)
        {
            case DralaLioEventTypes.OnIdolPickedUp:
                picked = true;
                // A pickup restarts the timer from 0.
                t = 0;
                break;
            case DralaLioEventTypes.OnIdolDroped:
                picked = false;
                break;
            case DralaLioEventTypes.MuteMusic:
                mute = true;
                break;
		}
	}

	protected virtual void OnEnable()
	{
		// Listening follows the enabled state, so a disabled idol ignores events.
		this.MMEventStartListening<DralaLioClientEvent>();
	}

	protected virtual void OnDisable()
	{
		this.MMEventStopListening<DralaLioClientEvent>();
	}

}
