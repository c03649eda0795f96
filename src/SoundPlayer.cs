using System.Collections.Generic;
using FMOD.Studio;
using FMODUnity;
using UnityEngine;

/// <summary>
/// Plays FMOD events for the object it sits on: one-shots, looping sounds kept by name, and one
/// timer sound that can be paused. Instance is the shared player (SoundManagerDralaLio's, else the
/// first found); the per-object players are left alone. A muted player starts nothing.
/// </summary>
public class SoundPlayer : MonoBehaviour
{
    private static SoundPlayer instance;

    public bool mute;

    private readonly Dictionary<string, EventInstance> continiousSounds = new Dictionary<string, EventInstance>();
    private EventInstance timer;

    public static SoundPlayer Instance
    {
        get
        {
            if (instance == null)
            {
                SoundManagerDralaLio manager = SoundManagerDralaLio.Instance;
                instance = manager != null && manager.soundPlayer != null ? manager.soundPlayer : FindObjectOfType<SoundPlayer>();
            }
            return instance;
        }
    }

    #region One-shots

    /// <summary>
    /// attached plays the sound where this object is; otherwise it plays without a position.
    /// </summary>
    public void PlaySound(string path, bool attached = true)
    {
        if (!CanPlay(path))
        {
            return;
        }
        RuntimeManager.PlayOneShot(path, attached ? transform.position : Vector3.zero);
    }

    public void PlaySound(string path, Vector3 position)
    {
        if (CanPlay(path))
        {
            RuntimeManager.PlayOneShot(path, position);
        }
    }

    public void PlaySound(FMOD.GUID guid, bool attached = true)
    {
        if (mute || guid.IsNull)
        {
            return;
        }
        RuntimeManager.PlayOneShot(guid, attached ? transform.position : Vector3.zero);
    }

    public void PlaySound(string path, ref PARAMETER_ID parameterId, float value)
    {
        if (!CanPlay(path))
        {
            return;
        }
        EventInstance sound = Create(path);
        sound.setParameterByID(parameterId, value);
        StartOneShot(sound);
    }

    /// <summary>
    /// The parameter gets valueIfTrue or valueIfFalse from condition.
    /// </summary>
    public void PlaySound(string path, ref PARAMETER_ID parameterId, bool condition, float valueIfFalse, float valueIfTrue)
    {
        PlaySound(path, ref parameterId, condition ? valueIfTrue : valueIfFalse);
    }

    public void PlaySound(string path, ref PARAMETER_ID parameterId, bool condition, float valueIfFalse, float valueIfTrue,
        ref PARAMETER_ID secondParameterId, float secondValue)
    {
        if (!CanPlay(path))
        {
            return;
        }
        EventInstance sound = Create(path);
        sound.setParameterByID(parameterId, condition ? valueIfTrue : valueIfFalse);
        sound.setParameterByID(secondParameterId, secondValue);
        StartOneShot(sound);
    }

    #endregion

    #region Continious sounds

    /// <summary>
    /// Starts the loop again from its beginning when it is already playing.
    /// </summary>
    public void PlayContiniousSound(string path, bool attached = true)
    {
        if (!CanPlay(path))
        {
            return;
        }
        StopContiniousSound(path);
        EventInstance sound = Create(path);
        if (attached)
        {
            RuntimeManager.AttachInstanceToGameObject(sound, transform);
        }
        sound.start();
        continiousSounds[path] = sound;
    }

    /// <summary>
    /// Updates both parameters of the loop, starting it first when it is not playing.
    /// </summary>
    public void PlayContiniousSound(string path, ref PARAMETER_ID parameterId, float value, ref PARAMETER_ID secondParameterId, float secondValue)
    {
        if (!IsContiniusSoundPlaying(path))
        {
            PlayContiniousSound(path);
        }
        if (continiousSounds.TryGetValue(path, out EventInstance sound))
        {
            sound.setParameterByID(parameterId, value);
            sound.setParameterByID(secondParameterId, secondValue);
        }
    }

    public bool IsContiniusSoundPlaying(string path)
    {
        if (path == null || !continiousSounds.TryGetValue(path, out EventInstance sound))
        {
            return false;
        }
        sound.getPlaybackState(out PLAYBACK_STATE state);
        return state != PLAYBACK_STATE.STOPPED;
    }

    public void StopContiniousSound(string path)
    {
        if (path != null && continiousSounds.TryGetValue(path, out EventInstance sound))
        {
            continiousSounds.Remove(path);
            Stop(sound);
        }
    }

    public void StopAllContiniousSounds()
    {
        foreach (EventInstance sound in continiousSounds.Values)
        {
            Stop(sound);
        }
        continiousSounds.Clear();
    }

    #endregion

    #region Timer

    /// <summary>
    /// Replaces the timer sound; PauseTimer pauses and resumes it.
    /// </summary>
    public void PlayTimer(string path, bool attached = true)
    {
        if (!CanPlay(path))
        {
            return;
        }
        Stop(timer);
        timer = Create(path);
        if (attached)
        {
            RuntimeManager.AttachInstanceToGameObject(timer, transform);
        }
        timer.start();
    }

    public void PauseTimer(bool paused)
    {
        if (timer.isValid())
        {
            timer.setPaused(paused);
        }
    }

    #endregion

    #region Parameters

    /// <summary>
    /// Looks the parameter up on the event once; parameterId is left as it was when either name is
    /// empty or unknown.
    /// </summary>
    public void LinkEventWithParameter(string path, string parameterName, ref PARAMETER_ID parameterId)
    {
        if (string.IsNullOrEmpty(path) || string.IsNullOrEmpty(parameterName))
        {
            return;
        }
        EventDescription description = RuntimeManager.GetEventDescription(path);
        if (description.getParameterDescriptionByName(parameterName, out PARAMETER_DESCRIPTION parameter) == FMOD.RESULT.OK)
        {
            parameterId = parameter.id;
        }
    }

    public void LinkEventWithParameter(string path, string parameterName, ref PARAMETER_ID parameterId,
        string secondParameterName, ref PARAMETER_ID secondParameterId)
    {
        LinkEventWithParameter(path, parameterName, ref parameterId);
        LinkEventWithParameter(path, secondParameterName, ref secondParameterId);
    }

    #endregion

    private bool CanPlay(string path)
    {
        return !mute && !string.IsNullOrEmpty(path);
    }

    private EventInstance Create(string path)
    {
        return RuntimeManager.CreateInstance(path);
    }

    private void StartOneShot(EventInstance sound)
    {
        sound.set3DAttributes(transform.To3DAttributes());
        sound.start();
        sound.release();
    }

    private static void Stop(EventInstance sound)
    {
        if (sound.isValid())
        {
            sound.stop(STOP_MODE.ALLOWFADEOUT);
            sound.release();
        }
    }

    private void OnDestroy()
    {
        StopAllContiniousSounds();
        Stop(timer);
        if (instance == this)
        {
            instance = null;
        }
    }
}
