/*
 * Data asset for one multiplayer mode, extending GameModeData with its kind, end condition,
 * scoring and lives rules, HUD switches and rule asset lists; GameType holds the mode played now
 * and the first one set.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// One multiplayer mode's rules, HUD options and texts.
/// </summary>
[CreateAssetMenu(fileName = "MultiplayerModeData", menuName = "DralaLio/Game/MultiplayerModeData")]
public class MultiplayerModeData : GameModeData
{
    public MultiplayerGameMode multiplayerGameMode;
    public MultiplayerType multiplayerType;
    public GameMode gameMode;
    /// <summary>
    /// New assets start with ScoreLimit as their end condition.
    /// </summary>
    public EndCondition endCondition = EndCondition.ScoreLimit;

    public string displayName = "";
    public string gameModeDescription = "";

    [Header("Rules")]
    public float gameDuration;
    public float showTimerAt;
    public int maxScore;
    public int roundMaxScore;
    public bool hasMultipleRounds;
    public bool playerHasLives;
    public int playerMaxLives;
    public bool useGoal;
    public bool useHoleIndicator;

    [Header("HUD")]
    public bool doNotDisplayPanels;
    public bool forceRoundPointDisplay;
    public bool showModifiers;
    public bool displayPlayerScoreEvent;

    /// <summary>
    /// SpecialRulesData_Client and RandomRuleData assets.
    /// </summary>
    public List<ScriptableObject> specialRulesClient = new List<ScriptableObject>();
    public List<ScriptableObject> randomRules = new List<ScriptableObject>();

    public bool EndConditionHas(EndCondition condition)
    {
        // endCondition is a flag set, so the check passes only when every bit of condition is
        // present, and asking for None is always false; for example, with endCondition ScoreLimit,
        // asking for ScoreLimit gives true.
        return condition != EndCondition.None && (endCondition & condition) == condition;
    }

    public bool CompareMultiplayerType(MultiplayerType type)
    {
        return multiplayerType == type;
    }
}
