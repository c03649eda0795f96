// Stand-in for Lean Pool: Spawn reuses a despawned (deactivated) clone of the prefab, else instantiates one; Despawn deactivates a clone, after a delay on scaled time, and keeps it for reuse.
using System.Collections.Generic;
using UnityEngine;

namespace Lean.Pool
{
    public static class LeanPool
    {
        private static readonly Dictionary<GameObject, GameObject> prefabOfClone = new Dictionary<GameObject, GameObject>();
        private static readonly Dictionary<GameObject, Stack<GameObject>> despawned = new Dictionary<GameObject, Stack<GameObject>>();
        private static readonly List<KeyValuePair<GameObject, float>> delayed = new List<KeyValuePair<GameObject, float>>();
        private static LeanPoolRunner runner;

        static LeanPool()
        {
            Engine.OnReset += () =>
            {
                prefabOfClone.Clear();
                despawned.Clear();
                delayed.Clear();
            };
        }

        public static GameObject Spawn(GameObject prefab, Vector3 position, Quaternion rotation, Transform parent = null)
        {
            if (!prefab)
            {
                Debug.LogError("LeanPool.Spawn: the prefab is null.");
                return null;
            }
            if (despawned.TryGetValue(prefab, out Stack<GameObject> stack))
            {
                while (stack.Count > 0)
                {
                    GameObject reused = stack.Pop();
                    if (!reused)
                    {
                        continue;
                    }
                    reused.transform.SetParent(parent, false);
                    reused.transform.position = position;
                    reused.transform.rotation = rotation;
                    reused.SetActive(true);
                    return reused;
                }
            }
            GameObject clone = Object.Instantiate(prefab, position, rotation, parent);
            prefabOfClone[clone] = prefab;
            return clone;
        }

        public static void Despawn(GameObject clone, float delay = 0f)
        {
            if (!clone)
            {
                return;
            }
            if (delay > 0f)
            {
                delayed.RemoveAll(d => d.Key == clone);
                delayed.Add(new KeyValuePair<GameObject, float>(clone, delay));
                if (!runner)
                {
                    GameObject go = new GameObject("LeanPoolRunner");
                    Object.DontDestroyOnLoad(go);
                    runner = go.AddComponent<LeanPoolRunner>();
                }
                return;
            }
            delayed.RemoveAll(d => d.Key == clone);
            if (!prefabOfClone.TryGetValue(clone, out GameObject prefab))
            {
                Object.Destroy(clone);
                return;
            }
            clone.SetActive(false);
            if (!despawned.TryGetValue(prefab, out Stack<GameObject> stack))
            {
                stack = new Stack<GameObject>();
                despawned[prefab] = stack;
            }
            if (!stack.Contains(clone))
            {
                stack.Push(clone);
            }
        }

        internal static void Tick(float deltaTime)
        {
            List<GameObject> due = new List<GameObject>();
            for (int i = delayed.Count - 1; i >= 0; i--)
            {
                float left = delayed[i].Value - deltaTime;
                if (left <= 0f)
                {
                    due.Add(delayed[i].Key);
                    delayed.RemoveAt(i);
                }
                else
                {
                    delayed[i] = new KeyValuePair<GameObject, float>(delayed[i].Key, left);
                }
            }
            foreach (GameObject clone in due)
            {
                Despawn(clone);
            }
        }
    }

    internal sealed class LeanPoolRunner : MonoBehaviour
    {
        private void Update()
        {
            LeanPool.Tick(Time.deltaTime);
        }
    }
}
