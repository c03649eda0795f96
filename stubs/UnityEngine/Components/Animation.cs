// Stand-in for the Unity engine's Animator and its assets (controllers, override controllers, clips, animation events): parameters kept by hash, the state last played per layer, clip time advancing each frame and firing the clip's events.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public enum AnimatorControllerParameterType
    {
        Float = 1,
        Int = 3,
        Bool = 4,
        Trigger = 9
    }

    public enum AnimatorUpdateMode
    {
        Normal = 0,
        AnimatePhysics = 1,
        UnscaledTime = 2
    }

    public class AnimatorControllerParameter
    {
        public string name { get; set; }
        public AnimatorControllerParameterType type { get; set; }
        public float defaultFloat { get; set; }
        public int defaultInt { get; set; }
        public bool defaultBool { get; set; }

        public int nameHash
        {
            get { return Animator.StringToHash(name); }
        }
    }

    public sealed class AnimationEvent
    {
        public string functionName = "";
        public float time;
        public float floatParameter;
        public int intParameter;
        public string stringParameter = "";
        public Object objectReferenceParameter;
    }

    public sealed class AnimationClip : Object
    {
        private readonly List<AnimationEvent> clipEvents = new List<AnimationEvent>();

        // The engine computes a clip's length from its curves; with no curves here it is set directly.
        public float length { get; set; } = 1f;

        public float frameRate { get; set; } = 60f;

        public WrapMode wrapMode { get; set; }

        public bool isLooping
        {
            get { return wrapMode == WrapMode.Loop || wrapMode == WrapMode.PingPong; }
        }

        public AnimationEvent[] events
        {
            get { return clipEvents.ToArray(); }
            set
            {
                clipEvents.Clear();
                if (value != null)
                {
                    clipEvents.AddRange(value);
                }
                clipEvents.Sort((a, b) => a.time.CompareTo(b.time));
            }
        }

        public void AddEvent(AnimationEvent evt)
        {
            clipEvents.Add(evt);
            clipEvents.Sort((a, b) => a.time.CompareTo(b.time));
        }

        internal List<AnimationEvent> EventList
        {
            get { return clipEvents; }
        }
    }

    // A controller here is a list of states (each playing one clip, the first being the default)
    // and declared parameters; there are no transitions.
    public class RuntimeAnimatorController : Object
    {
        private readonly List<string> stateNames = new List<string>();
        private readonly List<AnimationClip> stateClips = new List<AnimationClip>();
        private readonly List<AnimatorControllerParameter> declared = new List<AnimatorControllerParameter>();

        public virtual AnimationClip[] animationClips
        {
            get
            {
                List<AnimationClip> list = new List<AnimationClip>();
                foreach (AnimationClip c in stateClips)
                {
                    if (c != null && !list.Contains(c))
                    {
                        list.Add(c);
                    }
                }
                return list.ToArray();
            }
        }

        public void AddState(string stateName, AnimationClip clip)
        {
            stateNames.Add(stateName);
            stateClips.Add(clip);
        }

        public AnimatorControllerParameter AddParameter(string name, AnimatorControllerParameterType type)
        {
            AnimatorControllerParameter p = new AnimatorControllerParameter { name = name, type = type };
            declared.Add(p);
            return p;
        }

        internal virtual List<AnimatorControllerParameter> Parameters
        {
            get { return declared; }
        }

        internal virtual string DefaultState
        {
            get { return stateNames.Count > 0 ? stateNames[0] : null; }
        }

        internal virtual AnimationClip ClipForState(int stateHash)
        {
            for (int i = 0; i < stateNames.Count; i++)
            {
                if (Animator.StringToHash(stateNames[i]) == stateHash)
                {
                    return stateClips[i];
                }
            }
            return null;
        }
    }

    public class AnimatorOverrideController : RuntimeAnimatorController
    {
        private RuntimeAnimatorController baseController;
        private readonly Dictionary<string, AnimationClip> overrides = new Dictionary<string, AnimationClip>();

        public AnimatorOverrideController()
        {
        }

        public AnimatorOverrideController(RuntimeAnimatorController controller)
        {
            baseController = controller;
        }

        public RuntimeAnimatorController runtimeAnimatorController
        {
            get { return baseController; }
            set { baseController = value; }
        }

        // Indexed by the name of the controller's original clip; reading gives the override or the original.
        public AnimationClip this[string name]
        {
            get
            {
                if (overrides.TryGetValue(name, out AnimationClip c) && c != null)
                {
                    return c;
                }
                if (baseController != null)
                {
                    foreach (AnimationClip original in baseController.animationClips)
                    {
                        if (original.name == name)
                        {
                            return original;
                        }
                    }
                }
                return null;
            }
            set
            {
                if (value == null)
                {
                    overrides.Remove(name);
                }
                else
                {
                    overrides[name] = value;
                }
            }
        }

        public AnimationClip this[AnimationClip clip]
        {
            get { return this[clip.name]; }
            set { this[clip.name] = value; }
        }

        private AnimationClip Apply(AnimationClip original)
        {
            return original != null && overrides.TryGetValue(original.name, out AnimationClip c) && c != null ? c : original;
        }

        public override AnimationClip[] animationClips
        {
            get
            {
                AnimationClip[] clips = baseController == null ? new AnimationClip[0] : baseController.animationClips;
                for (int i = 0; i < clips.Length; i++)
                {
                    clips[i] = Apply(clips[i]);
                }
                return clips;
            }
        }

        internal override List<AnimatorControllerParameter> Parameters
        {
            get { return baseController == null ? new List<AnimatorControllerParameter>() : baseController.Parameters; }
        }

        internal override string DefaultState
        {
            get { return baseController?.DefaultState; }
        }

        internal override AnimationClip ClipForState(int stateHash)
        {
            return Apply(baseController?.ClipForState(stateHash));
        }
    }

    public struct AnimatorStateInfo
    {
        private readonly int m_FullPath;
        private readonly int m_Name;
        private readonly float m_NormalizedTime;
        private readonly float m_Length;
        private readonly float m_Speed;
        private readonly bool m_Loop;

        internal AnimatorStateInfo(int fullPath, int shortName, float normalizedTime, float length, float speed, bool loop)
        {
            m_FullPath = fullPath;
            m_Name = shortName;
            m_NormalizedTime = normalizedTime;
            m_Length = length;
            m_Speed = speed;
            m_Loop = loop;
        }

        public int fullPathHash { get { return m_FullPath; } }
        public int shortNameHash { get { return m_Name; } }
        public float normalizedTime { get { return m_NormalizedTime; } }
        public float length { get { return m_Length; } }
        public float speed { get { return m_Speed; } }
        public bool loop { get { return m_Loop; } }

        public bool IsName(string name)
        {
            int hash = Animator.StringToHash(name);
            return hash == m_FullPath || hash == m_Name;
        }
    }

    public struct AnimatorClipInfo
    {
        private readonly AnimationClip m_Clip;
        private readonly float m_Weight;

        internal AnimatorClipInfo(AnimationClip clip, float weight)
        {
            m_Clip = clip;
            m_Weight = weight;
        }

        public AnimationClip clip { get { return m_Clip; } }
        public float weight { get { return m_Weight; } }
    }

    public class Animator : Behaviour, IComponentTicked
    {
        private sealed class StateRun
        {
            public int hash;
            public float time;
            public bool fresh = true;
        }

        private static readonly Dictionary<int, string> hashNames = new Dictionary<int, string>();
        private static uint[] crcTable;

        [SerializeField] private RuntimeAnimatorController m_Controller;
        [SerializeField] private AnimatorUpdateMode m_UpdateMode;
        private readonly Dictionary<int, float> floats = new Dictionary<int, float>();
        private readonly Dictionary<int, int> ints = new Dictionary<int, int>();
        private readonly Dictionary<int, bool> bools = new Dictionary<int, bool>();
        private readonly Dictionary<int, StateRun> layers = new Dictionary<int, StateRun>();
        private bool wasOn;
        private bool everOn;

        public Animator()
        {
            ComponentTicker.Register(this);
        }

        // CRC-32 of the name's UTF-8 bytes, so a hash is the same in every run.
        public static int StringToHash(string name)
        {
            if (crcTable == null)
            {
                uint[] table = new uint[256];
                for (uint n = 0; n < 256; n++)
                {
                    uint c = n;
                    for (int k = 0; k < 8; k++)
                    {
                        c = (c & 1) != 0 ? 0xEDB88320u ^ (c >> 1) : c >> 1;
                    }
                    table[n] = c;
                }
                crcTable = table;
            }
            uint crc = 0xFFFFFFFFu;
            foreach (byte ch in System.Text.Encoding.UTF8.GetBytes(name ?? ""))
            {
                crc = crcTable[(crc ^ ch) & 0xFF] ^ (crc >> 8);
            }
            int hash = (int)(crc ^ 0xFFFFFFFFu);
            hashNames[hash] = name;
            return hash;
        }

        public RuntimeAnimatorController runtimeAnimatorController
        {
            get { return m_Controller; }
            set { m_Controller = value; }
        }

        public float speed { get; set; } = 1f;

        public AnimatorUpdateMode updateMode
        {
            get { return m_UpdateMode; }
            set { m_UpdateMode = value; }
        }

        public AnimatorControllerParameter[] parameters
        {
            get { return m_Controller == null ? new AnimatorControllerParameter[0] : m_Controller.Parameters.ToArray(); }
        }

        private AnimatorControllerParameter Declared(int id)
        {
            if (m_Controller != null)
            {
                foreach (AnimatorControllerParameter p in m_Controller.Parameters)
                {
                    if (p.nameHash == id)
                    {
                        return p;
                    }
                }
            }
            return null;
        }

        public void SetFloat(string name, float value) { SetFloat(StringToHash(name), value); }
        /// <summary>
        /// Any id is stored here, declared or not; Unity warns when the controller lacks the
        /// parameter and keeps nothing.
        /// </summary>
        public void SetFloat(int id, float value) { floats[id] = value; }
        public float GetFloat(string name) { return GetFloat(StringToHash(name)); }
        public float GetFloat(int id) { return floats.TryGetValue(id, out float v) ? v : Declared(id)?.defaultFloat ?? 0f; }

        public void SetInteger(string name, int value) { SetInteger(StringToHash(name), value); }
        public void SetInteger(int id, int value) { ints[id] = value; }
        public int GetInteger(string name) { return GetInteger(StringToHash(name)); }
        public int GetInteger(int id) { return ints.TryGetValue(id, out int v) ? v : Declared(id)?.defaultInt ?? 0; }

        public void SetBool(string name, bool value) { SetBool(StringToHash(name), value); }
        public void SetBool(int id, bool value) { bools[id] = value; }
        public bool GetBool(string name) { return GetBool(StringToHash(name)); }
        public bool GetBool(int id) { return bools.TryGetValue(id, out bool v) ? v : Declared(id)?.defaultBool ?? false; }

        // A trigger stays set until reset (no transition consumes it here).
        public void SetTrigger(string name) { SetBool(name, true); }
        public void SetTrigger(int id) { SetBool(id, true); }
        public void ResetTrigger(string name) { SetBool(name, false); }
        public void ResetTrigger(int id) { SetBool(id, false); }

        public void Play(string stateName, int layer = -1, float normalizedTime = float.NegativeInfinity)
        {
            Play(StringToHash(stateName), layer, normalizedTime);
        }

        public void Play(int stateNameHash, int layer = -1, float normalizedTime = float.NegativeInfinity)
        {
            // A layer of -1 always means layer 0 here; in Unity it plays the first state with that
            // name on any layer.
            int index = layer < 0 ? 0 : layer;
            layers.TryGetValue(index, out StateRun current);
            float length = ClipLength(ClipFor(stateNameHash));
            if (current != null && current.hash == stateNameHash && float.IsNegativeInfinity(normalizedTime))
            {
                return;
            }
            layers[index] = new StateRun
            {
                hash = stateNameHash,
                time = float.IsNegativeInfinity(normalizedTime) ? 0f : normalizedTime * length
            };
        }

        // Cross-fades end at once here: the target state becomes current immediately.
        public void CrossFade(string stateName, float normalizedTransitionDuration, int layer = -1, float normalizedTimeOffset = float.NegativeInfinity)
        {
            Play(stateName, layer, normalizedTimeOffset);
        }

        public void CrossFadeInFixedTime(string stateName, float fixedTransitionDuration, int layer = -1, float fixedTimeOffset = 0f)
        {
            // The transition duration is ignored and the state switches at once, starting
            // fixedTimeOffset seconds in, even if it is already playing.
            layers[layer < 0 ? 0 : layer] = new StateRun { hash = StringToHash(stateName), time = fixedTimeOffset };
        }

        private StateRun Current(int layer)
        {
            if (!layers.TryGetValue(layer, out StateRun run))
            {
                // Only layer 0 has a default state here, so other layers report nothing until
                // played; in Unity each layer starts in its own default state.
                string def = layer == 0 && m_Controller != null ? m_Controller.DefaultState : null;
                if (def == null)
                {
                    return null;
                }
                run = new StateRun { hash = StringToHash(def) };
                layers[layer] = run;
            }
            return run;
        }

        private AnimationClip ClipFor(int stateHash)
        {
            return m_Controller == null ? null : m_Controller.ClipForState(stateHash);
        }

        private static float ClipLength(AnimationClip clip)
        {
            return clip != null && clip.length > 0f ? clip.length : 1f;
        }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            StateRun run = Current(layerIndex);
            if (run == null)
            {
                return new AnimatorStateInfo(0, 0, 0f, 0f, speed, false);
            }
            AnimationClip clip = ClipFor(run.hash);
            hashNames.TryGetValue(run.hash, out string name);
            int fullPath = StringToHash((layerIndex == 0 ? "Base Layer." : "Layer " + layerIndex + ".") + name);
            float length = ClipLength(clip);
            return new AnimatorStateInfo(fullPath, run.hash, run.time / length, length, speed, clip != null && clip.isLooping);
        }

        public AnimatorClipInfo[] GetCurrentAnimatorClipInfo(int layerIndex)
        {
            StateRun run = Current(layerIndex);
            AnimationClip clip = run == null ? null : ClipFor(run.hash);
            return clip == null ? new AnimatorClipInfo[0] : new[] { new AnimatorClipInfo(clip, 1f) };
        }

        // Re-enabling an animator (or its object) rebinds it, as in the engine: parameters go back to
        // their defaults and the default state starts again.
        void IComponentTicked.Tick()
        {
            bool on = enabled && gameObject.activeInHierarchy;
            if (on && !wasOn && everOn)
            {
                floats.Clear();
                ints.Clear();
                bools.Clear();
                layers.Clear();
            }
            wasOn = on;
            everOn |= on;
            if (!on)
            {
                return;
            }
            Current(0);
            // AnimatePhysics counts as Normal here and steps each frame by Time.deltaTime; Unity
            // advances such animators in the physics loop instead.
            float dt = (m_UpdateMode == AnimatorUpdateMode.UnscaledTime ? Time.unscaledDeltaTime : Time.deltaTime) * speed;
            foreach (int layer in new List<int>(layers.Keys))
            {
                StateRun run = layers[layer];
                float from = run.time;
                bool fresh = run.fresh;
                run.time += dt;
                run.fresh = false;
                AnimationClip clip = ClipFor(run.hash);
                if (clip != null && clip.EventList.Count > 0)
                {
                    FireEvents(layer, run, clip, from, run.time, fresh);
                }
            }
        }

        // Fires the events whose times fall in (from, to] (from included on a state's first update),
        // once per pass through a looping clip.
        private void FireEvents(int layer, StateRun run, AnimationClip clip, float from, float to, bool includeFrom)
        {
            float length = ClipLength(clip);
            int firstCycle = clip.isLooping ? (int)Math.Floor(from / length) : 0;
            int lastCycle = clip.isLooping ? (int)Math.Floor(to / length) : 0;
            for (int cycle = firstCycle; cycle <= lastCycle; cycle++)
            {
                foreach (AnimationEvent e in clip.EventList.ToArray())
                {
                    float t = cycle * length + e.time;
                    if ((t > from || (includeFrom && t == from)) && t <= to)
                    {
                        SendEvent(e);
                        if (!this || !layers.TryGetValue(layer, out StateRun now) || now != run)
                        {
                            return;
                        }
                    }
                }
            }
        }

        private void SendEvent(AnimationEvent e)
        {
            bool received = false;
            foreach (MonoBehaviour mb in GetComponents<MonoBehaviour>())
            {
                MethodInfo method = null;
                object[] args = null;
                for (Type t = mb.GetType(); t != null && method == null; t = t.BaseType)
                {
                    foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        if (m.Name != e.functionName)
                        {
                            continue;
                        }
                        ParameterInfo[] ps = m.GetParameters();
                        if (ps.Length == 0)
                        {
                            method = m;
                            args = null;
                            break;
                        }
                        if (ps.Length == 1 && method == null)
                        {
                            Type p = ps[0].ParameterType;
                            object arg = p == typeof(float) ? e.floatParameter : p == typeof(int) ? e.intParameter : p == typeof(string) ? e.stringParameter
                                : p == typeof(AnimationEvent) ? e : typeof(Object).IsAssignableFrom(p) ? e.objectReferenceParameter : (object)null;
                            if (arg != null || typeof(Object).IsAssignableFrom(p))
                            {
                                method = m;
                                args = new[] { arg };
                            }
                        }
                    }
                }
                if (method == null)
                {
                    continue;
                }
                received = true;
                try
                {
                    method.Invoke(mb, args);
                }
                catch (Exception ex)
                {
                    Engine.Report(ex);
                }
            }
            if (!received)
            {
                Debug.LogError("AnimationEvent '" + e.functionName + "' on animator " + name + " has no receiver!");
            }
        }
    }
}
