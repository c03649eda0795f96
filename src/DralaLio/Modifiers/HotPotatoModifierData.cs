using UnityEngine;

namespace DralaLio.Modifiers
{
    /// <summary>
    /// The curse passed around in the hot potato rules.
    /// </summary>
    [CreateAssetMenu(fileName = "HotPotatoModifierData", menuName = "DralaLio/Modifiers/HotPotatoModifierData")]
    public class HotPotatoModifierData : ModifierData
    {
    }
}
