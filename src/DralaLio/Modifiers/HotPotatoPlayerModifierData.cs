using UnityEngine;

namespace DralaLio.Modifiers
{
    /// <summary>
    /// The curse as its holder carries it: a pass sound and two loops while held.
    /// </summary>
    [CreateAssetMenu(fileName = "HotPotatoPlayerModifierData", menuName = "DralaLio/Modifiers/HotPotatoPlayerModifierData")]
    public class HotPotatoPlayerModifierData : ModifierData
    {
        [FMODUnity.EventRef] public string passThePotatoSoundEvent = "";
        [FMODUnity.EventRef] public string hotPotatoSoundEvent = "";
        [FMODUnity.EventRef] public string randomSparkSoundEvent = "";
    }
}
