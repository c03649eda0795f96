/*
 * A ScriptableObject that only holds values, with no logic, so what the game reads is what the
 * asset was edited to; the initializers below apply only to a newly created asset. Arrays start
 * empty or with four slots instead of null, so a fresh asset can be iterated and indexed by speed
 * priority at once. The camera floats have no initializer and stay zero until set.
 */
using UnityEngine;

/// <summary>
/// Settings shared by every mode: player and team setups, HUD prefabs, camera shakes, speed effects
/// and stingers.
/// </summary>
[CreateAssetMenu(fileName = "GameGeneralData", menuName = "DralaLio/Game/GameGeneralData")]
public class GameGeneralData : ScriptableObject
{
    /// <summary>
    /// Empty rather than null, so loops over setups run zero times on an unedited asset.
    /// </summary>
    public PlayerSetupData[] playerSetupDatas = new PlayerSetupData[0];
    public TeamSetupData[] teamSetupDatas = new TeamSetupData[0];

    [Header("HUD")]
    public GameObject playerLivePanelPrefab;
    public GameObject lifePrefab;
    public GameObject roundPointPrefab;
    public GameObject modifiersPrefab;
    public GameObject scoreBoardPointPrefab;
    /// <summary>
    /// Defaults: white for a point that is on, grey for one that is off.
    /// </summary>
    public Color pointOnColor = Color.white;
    public Color pointOffColor = Color.grey;

    [Header("FX")]
    public GameObject lightningStrike;
    public GameObject staticZap;

    [Header("Camera")]
    public float zoomFOV;
    public float zoomtransitionDuration;
    public float zoomDuration;
    public float shakeOnKillDuration;
    public float shakeOnKillAmplitude;
    public float shakeOnKillFrequency;
    public float shakeOnStunDuration;
    public float shakeOnStunAmplitude;
    public float shakeOnStunFrequency;

    /// <summary>
    /// Speed effects, one entry per priority 0 to 3.
    /// </summary>
    [Header("Speed")]
    public Color[] speedWaveColors = new Color[4];
    /// <summary>
    /// These follow speedWaveColors: each of the five speed arrays is indexed by the same priority
    /// 0 to 3, so they should keep the same length.
    /// </summary>
    public Color[] speedTrailColors = new Color[4];
    public Color[] speedWaveEmission = new Color[4];
    public Mesh[] speedWaveMeshes = new Mesh[4];
    public float[] speedWaveScrollSpeeds = new float[4];

    /// <summary>
    /// Event paths default to empty strings, not null; only the Japanese start has its own event
    /// here, beside the normal and Japanese ends.
    /// </summary>
    [Header("Sound")]
    [FMODUnity.EventRef] public string japaneseStartSoundEvent = "";
    [FMODUnity.EventRef] public string normalEndSoundEvent = "";
    [FMODUnity.EventRef] public string japaneseEndSoundEvent = "";
}
