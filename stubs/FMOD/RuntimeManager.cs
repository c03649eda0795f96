// Stand-in for FMOD's Unity integration (namespace FMODUnity): RuntimeManager plays and creates events and keeps a record a run can read (Played, ParameterSets, GlobalParameters, Instances).
using System;
using System.Collections.Generic;
using FMOD;
using FMOD.Studio;
using UnityEngine;

namespace FMODUnity
{
    public class SoundRecord
    {
        public string Action;
        public string Event;
        public Vector3 Position;
        public int Frame;

        public override string ToString()
        {
            return Action + " " + Event;
        }
    }

    public class ParameterRecord
    {
        public string Event;
        public string Name;
        public float Value;

        public ParameterRecord(string eventName, string name, float value)
        {
            Event = eventName;
            Name = name;
            Value = value;
        }

        public override string ToString()
        {
            return (Event ?? "global") + " " + Name + "=" + Value;
        }
    }

    public static class RuntimeManager
    {
        public static readonly List<SoundRecord> Played = new List<SoundRecord>();
        public static readonly List<ParameterRecord> ParameterSets = new List<ParameterRecord>();
        public static readonly Dictionary<string, float> GlobalParameters = new Dictionary<string, float>();
        public static readonly List<EventInstance> Instances = new List<EventInstance>();

        private static readonly Dictionary<GUID, string> guidPaths = new Dictionary<GUID, string>();
        private static readonly Dictionary<PARAMETER_ID, string> parameterNames = new Dictionary<PARAMETER_ID, string>();
        private static readonly FMOD.Studio.System studioSystem = new FMOD.Studio.System();

        static RuntimeManager()
        {
            Engine.OnReset += () =>
            {
                Played.Clear();
                ParameterSets.Clear();
                GlobalParameters.Clear();
                Instances.Clear();
            };
        }

        public static FMOD.Studio.System StudioSystem => studioSystem;

        /// <summary>
        /// No sound plays: each PlayOneShot overload only adds a record to Played, and any path is
        /// accepted. The real RuntimeManager throws EventNotFoundException for an event that no
        /// loaded bank holds.
        /// </summary>
        public static void PlayOneShot(EventReference eventReference, Vector3 position = default)
        {
            Record("play", eventReference.Name, position);
        }

        public static void PlayOneShot(string path, Vector3 position = default)
        {
            Record("play", NameOf(path), position);
        }

        public static void PlayOneShot(GUID guid, Vector3 position = default)
        {
            Record("play", EventName(guid), position);
        }

        public static EventInstance CreateInstance(EventReference eventReference)
        {
            return CreateNamed(eventReference.Name);
        }

        public static EventInstance CreateInstance(string path)
        {
            return CreateNamed(NameOf(path));
        }

        public static EventInstance CreateInstance(GUID guid)
        {
            return CreateNamed(EventName(guid));
        }

        public static EventDescription GetEventDescription(string path)
        {
            return new EventDescription(NameOf(path));
        }

        /// <summary>
        /// This only stores the transform on the instance's record, which PositionOf reads. The
        /// real method keeps updating the instance's 3D attributes from the transform every frame.
        /// </summary>
        public static void AttachInstanceToGameObject(EventInstance instance, Transform transform)
        {
            if (instance.Info != null)
            {
                instance.Info.AttachedTo = transform;
            }
        }

        /// <summary>
        /// A path that isn't a braced GUID gets a GUID built from two hashes of its text. It is
        /// remembered in guidPaths so EventName can map it back, whereas the real method looks the
        /// path up in the loaded banks.
        /// </summary>
        public static GUID PathToGUID(string path)
        {
            GUID parsed;
            if (string.IsNullOrEmpty(path))
            {
                return default;
            }
            if (path.StartsWith("{") && GUID.TryParse(path, out parsed))
            {
                return parsed;
            }
            byte[] bytes = new byte[16];
            BitConverter.GetBytes(Hash(path)).CopyTo(bytes, 0);
            BitConverter.GetBytes(Hash(path + "#")).CopyTo(bytes, 8);
            GUID guid = new GUID(new Guid(bytes));
            guidPaths[guid] = path;
            return guid;
        }

        public static string EventName(GUID guid)
        {
            string path;
            return guidPaths.TryGetValue(guid, out path) ? path : guid.ToString();
        }

        internal static string NameOf(string path)
        {
            GUID parsed;
            if (path != null && path.StartsWith("{") && GUID.TryParse(path, out parsed))
            {
                return EventName(parsed);
            }
            return path;
        }

        internal static EventInstance CreateNamed(string name)
        {
            EventInstance instance;
            new EventDescription(name).createInstance(out instance);
            return instance;
        }

        internal static void Record(string action, string eventName, Vector3 position)
        {
            Played.Add(new SoundRecord { Action = action, Event = eventName, Position = position, Frame = Time.frameCount });
        }

        internal static Vector3 PositionOf(EventInstance.State state)
        {
            if (state.AttachedTo)
            {
                return state.AttachedTo.position;
            }
            VECTOR p = state.Attributes.position;
            return new Vector3(p.x, p.y, p.z);
        }

        internal static void SetGlobal(string name, float value)
        {
            GlobalParameters[name] = value;
            ParameterSets.Add(new ParameterRecord(null, name, value));
        }

        internal static PARAMETER_DESCRIPTION Describe(string name)
        {
            ulong h = Hash(name ?? "");
            PARAMETER_ID id = new PARAMETER_ID { data1 = (uint)h, data2 = (uint)(h >> 32) };
            parameterNames[id] = name;
            return new PARAMETER_DESCRIPTION { name = name, id = id };
        }

        private static ulong Hash(string text)
        {
            ulong h = 14695981039346656037UL;
            foreach (char c in text)
            {
                h = (h ^ c) * 1099511628211UL;
            }
            return h;
        }

        internal static string ParameterName(PARAMETER_ID id)
        {
            string name;
            return parameterNames.TryGetValue(id, out name) ? name : null;
        }
    }

    [Serializable]
    public struct EventReference
    {
        private GUID guid;
        public string Path;

        public GUID Guid
        {
            // When no GUID was set, the getter derives one from Path. In FMOD's EventReference,
            // Guid is a plain field and Path exists only in the editor.
            get { return guid.IsNull ? RuntimeManager.PathToGUID(Path) : guid; }
            set { guid = value; }
        }

        public bool IsNull => string.IsNullOrEmpty(Path) && guid.IsNull;

        public string Name => !string.IsNullOrEmpty(Path) ? Path : RuntimeManager.EventName(guid);

        public override string ToString()
        {
            return Name;
        }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class EventRefAttribute : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class ParamRefAttribute : Attribute
    {
    }

    public static class RuntimeUtils
    {
        public static VECTOR ToFMODVector(this Vector3 vector)
        {
            return new VECTOR { x = vector.x, y = vector.y, z = vector.z };
        }

        public static ATTRIBUTES_3D To3DAttributes(this Vector3 position)
        {
            return new ATTRIBUTES_3D { position = position.ToFMODVector(), forward = Vector3.forward.ToFMODVector(), up = Vector3.up.ToFMODVector() };
        }

        public static ATTRIBUTES_3D To3DAttributes(this Transform transform)
        {
            return new ATTRIBUTES_3D { position = transform.position.ToFMODVector(), forward = transform.forward.ToFMODVector(), up = transform.up.ToFMODVector() };
        }

        public static ATTRIBUTES_3D To3DAttributes(this GameObject gameObject)
        {
            return gameObject.transform.To3DAttributes();
        }
    }
}
