using UnityEngine;

namespace DralaLio.RandomRules
{
    /// <summary>
    /// A rule a mode may draw at random during a round (listed in MultiplayerModeData.randomRules).
    /// </summary>
    [CreateAssetMenu(fileName = "RandomRuleData", menuName = "DralaLio/Game/RandomRuleData")]
    public class RandomRuleData : ScriptableObject
    {
    }
}
