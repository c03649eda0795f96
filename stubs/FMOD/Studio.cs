// Stand-in for the FMOD Studio API (namespace FMOD.Studio): the studio system's global parameters, event descriptions and instances, parameter ids; everything is recorded in FMODUnity.RuntimeManager.
using System.Collections.Generic;
using FMODUnity;

namespace FMOD.Studio
{
    public enum STOP_MODE
    {
        ALLOWFADEOUT,
        IMMEDIATE
    }

    public enum PLAYBACK_STATE
    {
        PLAYING,
        SUSTAINING,
        STOPPED,
        STARTING,
        STOPPING
    }

    public struct PARAMETER_ID
    {
        public uint data1;
        public uint data2;
    }

    public struct PARAMETER_DESCRIPTION
    {
        public string name;
        public PARAMETER_ID id;
    }

    public class System
    {
        /// <summary>
        /// Sets the value at once whatever ignoreseekspeed says and accepts any name, unlike FMOD,
        /// which returns ERR_EVENT_NOTFOUND for a global parameter that does not exist.
        /// </summary>
        public RESULT setParameterByName(string name, float value, bool ignoreseekspeed = false)
        {
            RuntimeManager.SetGlobal(name, value);
            return RESULT.OK;
        }

        public RESULT setParameterByID(PARAMETER_ID id, float value, bool ignoreseekspeed = false)
        {
            string name = RuntimeManager.ParameterName(id);
            return name == null ? RESULT.ERR_INVALID_PARAM : setParameterByName(name, value);
        }

        public RESULT getParameterByName(string name, out float value)
        {
            return RuntimeManager.GlobalParameters.TryGetValue(name, out value) ? RESULT.OK : RESULT.ERR_EVENT_NOTFOUND;
        }

        public RESULT getParameterDescriptionByName(string name, out PARAMETER_DESCRIPTION parameter)
        {
            parameter = RuntimeManager.Describe(name);
            return RESULT.OK;
        }

        /// <summary>
        /// Always returns OK, unlike FMOD, which returns ERR_EVENT_NOTFOUND for an unknown path;
        /// the description is invalid only when RuntimeManager.NameOf gives null or an empty
        /// string.
        /// </summary>
        public RESULT getEvent(string path, out EventDescription description)
        {
            description = new EventDescription(RuntimeManager.NameOf(path));
            return RESULT.OK;
        }
    }

    public struct EventDescription
    {
        private readonly string path;

        public EventDescription(string path)
        {
            this.path = path;
        }

        public bool isValid() => !string.IsNullOrEmpty(path);

        public RESULT getPath(out string path)
        {
            path = this.path;
            return RESULT.OK;
        }

        /// <summary>
        /// Creates and records an instance even from an invalid description, where FMOD returns
        /// ERR_INVALID_HANDLE.
        /// </summary>
        public RESULT createInstance(out EventInstance instance)
        {
            instance = new EventInstance(new EventInstance.State { Event = path });
            RuntimeManager.Instances.Add(instance);
            return RESULT.OK;
        }

        public RESULT getParameterDescriptionByName(string name, out PARAMETER_DESCRIPTION parameter)
        {
            parameter = RuntimeManager.Describe(name);
            return RESULT.OK;
        }
    }

    // A handle to a recorded instance: it plays from start() until stop(); after release() it leaves RuntimeManager.Instances and stays valid until stopped.
    public struct EventInstance
    {
        public class State
        {
            public string Event;
            public PLAYBACK_STATE Playback = PLAYBACK_STATE.STOPPED;
            public bool Released;
            public bool Paused;
            public float Volume = 1f;
            public ATTRIBUTES_3D Attributes;
            public UnityEngine.Transform AttachedTo;
            public readonly Dictionary<string, float> Parameters = new Dictionary<string, float>();
        }

        private State state;

        public EventInstance(State state)
        {
            this.state = state;
        }

        public State Info => state;

        public bool isValid() => state != null && !(state.Released && state.Playback == PLAYBACK_STATE.STOPPED);

        public void clearHandle() => state = null;

        /// <summary>
        /// Goes straight to PLAYING, where FMOD reports STARTING until the instance has fully
        /// started.
        /// </summary>
        public RESULT start()
        {
            if (!isValid())
            {
                return RESULT.ERR_INVALID_HANDLE;
            }
            state.Playback = PLAYBACK_STATE.PLAYING;
            RuntimeManager.Record("start", state.Event, RuntimeManager.PositionOf(state));
            return RESULT.OK;
        }

        /// <summary>
        /// The mode is ignored: ALLOWFADEOUT stops at once here, while FMOD reports STOPPING while
        /// the event fades out.
        /// </summary>
        public RESULT stop(STOP_MODE mode)
        {
            if (!isValid())
            {
                return RESULT.ERR_INVALID_HANDLE;
            }
            if (state.Playback != PLAYBACK_STATE.STOPPED)
            {
                state.Playback = PLAYBACK_STATE.STOPPED;
                RuntimeManager.Record("stop", state.Event, RuntimeManager.PositionOf(state));
            }
            return RESULT.OK;
        }

        public RESULT release()
        {
            if (!isValid())
            {
                return RESULT.ERR_INVALID_HANDLE;
            }
            state.Released = true;
            RuntimeManager.Instances.Remove(this);
            return RESULT.OK;
        }

        public RESULT getPlaybackState(out PLAYBACK_STATE playbackState)
        {
            playbackState = isValid() ? state.Playback : PLAYBACK_STATE.STOPPED;
            return isValid() ? RESULT.OK : RESULT.ERR_INVALID_HANDLE;
        }

        public RESULT getDescription(out EventDescription description)
        {
            description = new EventDescription(state?.Event);
            return isValid() ? RESULT.OK : RESULT.ERR_INVALID_HANDLE;
        }

        public RESULT setParameterByName(string name, float value, bool ignoreseekspeed = false)
        {
            if (!isValid())
            {
                return RESULT.ERR_INVALID_HANDLE;
            }
            state.Parameters[name] = value;
            RuntimeManager.ParameterSets.Add(new ParameterRecord(state.Event, name, value));
            return RESULT.OK;
        }

        public RESULT setParameterByID(PARAMETER_ID id, float value, bool ignoreseekspeed = false)
        {
            string name = RuntimeManager.ParameterName(id);
            return name == null ? RESULT.ERR_INVALID_PARAM : setParameterByName(name, value);
        }

        public RESULT getParameterByName(string name, out float value)
        {
            value = 0f;
            return state != null && state.Parameters.TryGetValue(name, out value) ? RESULT.OK : RESULT.ERR_EVENT_NOTFOUND;
        }

        public RESULT set3DAttributes(ATTRIBUTES_3D attributes) => Change(s => s.Attributes = attributes);

        public RESULT setPaused(bool paused) => Change(s => s.Paused = paused);

        public RESULT setVolume(float volume) => Change(s => s.Volume = volume);

        private RESULT Change(global::System.Action<State> change)
        {
            if (!isValid())
            {
                return RESULT.ERR_INVALID_HANDLE;
            }
            change(state);
            return RESULT.OK;
        }

        public override bool Equals(object obj) => obj is EventInstance other && ReferenceEquals(state, other.state);

        public override int GetHashCode() => state != null ? state.GetHashCode() : 0;
    }
}
