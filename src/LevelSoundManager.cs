/*
 * Plays level ambiance and start and end sounds through a SoundPlayer on the same object. Init
 * reads the level's ambiance type and must run before PlayEndGameSound, as both pick Japanese
 * event variants from the game's general data when that type is Japanese. Game start events play
 * the ambiance loop again and match over plays the end sound; disabling stops the loop and
 * unsubscribes.
 */
using FMODUnity;
using MoreMountains.Tools;

public class LevelSoundManager : SingletonMB<LevelSoundManager>, MMEventListener<DralaLioClientEvent>, MMEventListener<DralaLioEvent>
{
    [EventRef]
    public string ambianceSoundEvent = "";
    [EventRef]
    public string hawaiiSoundEvent = "";

    private SoundPlayer _soundPlayer;
    public SoundPlayer SoundPlayer
    {
        // Fetched from this object on first use unless set from outside.
        get { if (_soundPlayer == null) { _soundPlayer = GetComponent<SoundPlayer>(); } return _soundPlayer; }
        set => _soundPlayer = value;
    }

    private AmbianceType ambianceType;

    public void Init()
    {
        ambianceType = SingletonMB<LevelDataHolder>.Instance.GetLevelData().ambianceType;
        
        PlayStartSound();
    }
    
    private void PlayStartSound()
    {
        SoundPlayer.PlayContiniousSound(ambianceSoundEvent);

        if (ambianceType == AmbianceType.Japanese)
        {
            // Overwrites the field itself, so the Japanese start event replaces the inspector
            // value.
            hawaiiSoundEvent = SingletonMB<GameType>.Instance.gameGeneralData.japaneseStartSoundEvent;
        }
        
        SoundPlayer.PlaySound(hawaiiSoundEvent);
    }

    public void PlayEndGameSound()
    {
        // Defaults to the normal end event, switched to the Japanese one by the ambiance type read
        // in Init.
        string endSoundEvent = SingletonMB<GameType>.Instance.gameGeneralData.normalEndSoundEvent;

        if (ambianceType == AmbianceType.Japanese)
        {
            endSoundEvent = SingletonMB<GameType>.Instance.gameGeneralData.japaneseEndSoundEvent;
        }
        
        SoundPlayer.PlaySound(endSoundEvent);
    }
    
    protected void OnDisable()
    {
        SoundPlayer.StopContiniousSound(ambianceSoundEvent);
        
        this.MMEventStopListening<DralaLioEvent>();
        this.MMEventStopListening<DralaLioClientEvent>();
    }

    protected virtual void OnEnable()
    {
        this.MMEventStartListening<DralaLioClientEvent>();
        this.MMEventStartListening<DralaLioEvent>();
    }

    public void OnMMEvent(DralaLioClientEvent dralaLioEvent)
    {
        switch (dralaLioEvent.EventType)
        {
            case DralaLioEventTypes.MatchOver:
                PlayEndGameSound();
                break;
            case DralaLioEventTypes.StartGame:
                SoundPlayer.PlayContiniousSound(ambianceSoundEvent, true);
                break;
        }
    }

    /// <summary>
    /// The shared StartGame event passes false where the client StartGame event passes true.
    /// </summary>
    public void OnMMEvent(DralaLioEvent dralaLioEvent)
    {
        if (dralaLioEvent.EventType == DralaLioEventTypes.StartGame)
        {
            SoundPlayer.PlayContiniousSound(ambianceSoundEvent, false);
        }
    }
}
