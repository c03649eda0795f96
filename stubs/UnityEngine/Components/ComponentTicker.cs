// Stand-in for the Unity engine's per-frame work on built-in components: a hidden runner advances animators, particle systems and trails each frame.
using System.Collections.Generic;

namespace UnityEngine
{
    internal interface IComponentTicked
    {
        void Tick();
    }

    internal sealed class ComponentTicker : MonoBehaviour
    {
        private static readonly List<IComponentTicked> items = new List<IComponentTicked>();
        private static ComponentTicker runner;

        static ComponentTicker()
        {
            Engine.OnReset += () =>
            {
                items.Clear();
                runner = null;
            };
        }

        internal static void Register(IComponentTicked item)
        {
            items.Add(item);
            if (!runner)
            {
                GameObject go = new GameObject("ComponentTicker");
                go.hideFlags = HideFlags.HideAndDontSave;
                DontDestroyOnLoad(go);
                runner = go.AddComponent<ComponentTicker>();
            }
        }

        /// <summary>
        /// Animators tick here during Update, in no fixed order against other scripts; Unity
        /// evaluates animators after all Update calls.
        /// </summary>
        private void Update()
        {
            foreach (IComponentTicked item in items.ToArray())
            {
                Component c = (Component)item;
                if (!c)
                {
                    items.Remove(item);
                    continue;
                }
                if (c.gameObject != null)
                {
                    item.Tick();
                }
            }
        }
    }
}
