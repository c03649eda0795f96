// Stand-in for Lean Pool: the scripts only spawn (nothing is despawned), so Spawn makes a clone of the prefab.
using UnityEngine;

namespace Lean.Pool
{
    public static class LeanPool
    {
        public static GameObject Spawn(GameObject prefab, Vector3 position, Quaternion rotation, Transform parent = null)
        {
            return Object.Instantiate(prefab, position, rotation, parent);
        }
    }
}
