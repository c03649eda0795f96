// Stand-in for MoreMountains.FeedbacksForThirdParty's Cinemachine camera shaker: listens to MMCameraShakeEvent on its channel and keeps the current shake (amplitude, frequency, time left) in fields.
using MoreMountains.Feedbacks;
using MoreMountains.Tools;
using UnityEngine;

namespace MoreMountains.FeedbacksForThirdParty
{
    public class MMCinemachineCameraShaker : MonoBehaviour, MMEventListener<MMCameraShakeEvent>
    {
        public int Channel = 0;
        public float ShakeDuration = 0.3f;
        public float ShakeAmplitude = 2f;
        public float ShakeFrequency = 2f;
        public float IdleAmplitude = 0f;
        public float IdleFrequency = 1f;

        public bool Shaking { get; private set; }
        public bool Infinite { get; private set; }
        public float CurrentAmplitude { get; private set; }
        public float CurrentFrequency { get; private set; }
        public float RemainingTime { get; private set; }
        public int ShakeCount { get; private set; }

        protected virtual void Awake()
        {
            CurrentAmplitude = IdleAmplitude;
            CurrentFrequency = IdleFrequency;
        }

        public virtual void ShakeCamera()
        {
            ShakeCamera(ShakeDuration, ShakeAmplitude, ShakeFrequency, false);
        }

        /// <summary>
        /// Here a shake only sets these fields and bumps the count, touching no camera, whereas the
        /// real shaker drives the virtual camera's noise amplitude and frequency gains.
        /// </summary>
        public virtual void ShakeCamera(float duration, float amplitude, float frequency, bool infinite = false)
        {
            Shaking = true;
            Infinite = infinite;
            RemainingTime = duration;
            CurrentAmplitude = amplitude;
            CurrentFrequency = frequency;
            ShakeCount++;
        }

        public virtual void CameraReset()
        {
            Shaking = false;
            Infinite = false;
            RemainingTime = 0f;
            CurrentAmplitude = IdleAmplitude;
            CurrentFrequency = IdleFrequency;
        }

        protected virtual void Update()
        {
            if (!Shaking || Infinite)
            {
                return;
            }
            RemainingTime -= Time.deltaTime;
            if (RemainingTime <= 0f)
            {
                CameraReset();
            }
        }

        public virtual void OnMMEvent(MMCameraShakeEvent shakeEvent)
        {
            if (shakeEvent.Channel == Channel)
            {
                ShakeCamera(shakeEvent.Duration, shakeEvent.Amplitude, shakeEvent.Frequency, shakeEvent.Infinite);
            }
        }

        protected virtual void OnEnable()
        {
            this.MMEventStartListening<MMCameraShakeEvent>();
        }

        protected virtual void OnDisable()
        {
            this.MMEventStopListening<MMCameraShakeEvent>();
        }
    }
}
