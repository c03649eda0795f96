// Stand-in for MoreMountains.FeedbacksForThirdParty's Cinemachine zoom: listens to MMCameraZoomEvent on its channel and keeps the zoom last asked for (mode, field of view, durations) in fields.
using MoreMountains.Feedbacks;
using MoreMountains.Tools;
using UnityEngine;

namespace MoreMountains.FeedbacksForThirdParty
{
    public class MMCinemachineZoom : MonoBehaviour, MMEventListener<MMCameraZoomEvent>
    {
        public int Channel = 0;

        public MMCameraZoomModes Mode { get; private set; }
        public float FieldOfView { get; private set; }
        public float TransitionDuration { get; private set; }
        public float Duration { get; private set; }
        public int ZoomCount { get; private set; }

        public virtual void OnMMEvent(MMCameraZoomEvent zoomEvent)
        {
            if (zoomEvent.Channel == Channel)
            {
                Mode = zoomEvent.Mode;
                FieldOfView = zoomEvent.FieldOfView;
                TransitionDuration = zoomEvent.TransitionDuration;
                Duration = zoomEvent.Duration;
                ZoomCount++;
            }
        }

        protected virtual void OnEnable()
        {
            this.MMEventStartListening<MMCameraZoomEvent>();
        }

        protected virtual void OnDisable()
        {
            this.MMEventStopListening<MMCameraZoomEvent>();
        }
    }
}
