using System.Collections.Generic;
using FSG.MeshAnimator;
using UnityEngine;

// mostly stores the spectators data
[CreateAssetMenu(fileName = "SpectatorsData", menuName = "DralaLio/Spectators/SpectatorsData")]
public class SpectatorsData : ScriptableObject
{

    public List<Color> spectatorColors;
    public List<PlayerSetupData> spectatorSkins;
    public List<AnimationClip> idleAnimationClips;
    public List<AnimationClip> cheerAnimationClips;
    public List<AnimationClip> sadAnimationClips;
    
    // the prop to give to the spectators on their head
    
    public List<GameObject> headProps;
    
    /// <summary>
    /// Percentage chances run 0 to 100, not 0 to 1.
    /// </summary>
    public float headPropChance; // 0-100

    // the prop to give to the spectators on their hand
    public List<GameObject> handProps;
    public float handPropChance; // 0-100
    
    public AnimationClip GetRandomIdleClip()
    {
        return GetRandomAnimationFromList(idleAnimationClips);
    }

    public AnimationClip GetRandomCheerClip()
    {
        return GetRandomAnimationFromList(cheerAnimationClips);
    }

    /// <summary>
    /// An empty list makes Range(0, 0) return 0 and the index throws, so the idle and cheer lists
    /// each need at least one clip.
    /// </summary>
    AnimationClip GetRandomAnimationFromList(List<AnimationClip> list)
    {
        int id = UnityEngine.Random.Range(0, list.Count);
        return list[id];
    }
}
