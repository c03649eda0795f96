// Stand-in for MoreMountains.Feedbacks' camera events: shake and zoom requests sent as structs on the MMEventManager bus.
using MoreMountains.Tools;

namespace MoreMountains.Feedbacks
{
    public enum MMCameraZoomModes
    {
        For,
        Set,
        Reset
    }

    /// <summary>
    /// This stub's shake event carries only duration, amplitude, frequency, the infinite flag and
    /// an int channel, whereas the Feedbacks event also has per-axis amplitudes and further
    /// options.
    /// </summary>
    public struct MMCameraShakeEvent
    {
        public float Duration;
        public float Amplitude;
        public float Frequency;
        public bool Infinite;
        public int Channel;

        public MMCameraShakeEvent(float duration, float amplitude, float frequency, bool infinite = false, int channel = 0)
        {
            Duration = duration;
            Amplitude = amplitude;
            Frequency = frequency;
            Infinite = infinite;
            Channel = channel;
        }

        public static void Trigger(float duration, float amplitude, float frequency, bool infinite = false, int channel = 0)
        {
            MMEventManager.TriggerEvent(new MMCameraShakeEvent(duration, amplitude, frequency, infinite, channel));
        }
    }

    public struct MMCameraZoomEvent
    {
        public MMCameraZoomModes Mode;
        public float FieldOfView;
        public float TransitionDuration;
        public float Duration;
        public int Channel;

        public MMCameraZoomEvent(MMCameraZoomModes mode, float fieldOfView, float transitionDuration, float duration, int channel = 0)
        {
            Mode = mode;
            FieldOfView = fieldOfView;
            TransitionDuration = transitionDuration;
            Duration = duration;
            Channel = channel;
        }

        public static void Trigger(MMCameraZoomModes mode, float fieldOfView, float transitionDuration, float duration, int channel = 0)
        {
            MMEventManager.TriggerEvent(new MMCameraZoomEvent(mode, fieldOfView, transitionDuration, duration, channel));
        }
    }
}
