using UnityEngine;

namespace DralaLio.Modifiers
{
    /// <summary>
    /// A modifier a player can gain: its type, HUD icon and trigger sound. Compared by reference.
    /// </summary>
    [CreateAssetMenu(fileName = "ModifierData", menuName = "DralaLio/Modifiers/ModifierData")]
    public class ModifierData : ScriptableObject
    {
        public ModifierDataType Type;
        public Sprite modifierIcon;
        public bool loseModifierOnDeath;

        public bool hasSoundEffect;
        [FMODUnity.EventRef] public string triggerSound = "";
    }
}
