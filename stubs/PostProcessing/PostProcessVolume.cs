// Stand-in for the Post Processing Stack's PostProcessVolume: keeps its blend weight for a run to read (no rendering).
using UnityEngine;

namespace UnityEngine.Rendering.PostProcessing
{
    public class PostProcessVolume : MonoBehaviour
    {
        [Range(0f, 1f)] public float weight = 1f;
    }
}
