// Stand-in for MoreMountains.TopDownEngine's Cinemachine camera controller: on its virtual camera, listens to MMCameraEvent and sets the camera's Follow (the target character's camera target) and its confiner's bounds.
using Cinemachine;
using MoreMountains.Tools;
using UnityEngine;

namespace MoreMountains.TopDownEngine
{
    public class CinemachineCameraController : MonoBehaviour, MMEventListener<MMCameraEvent>
    {
        public PlayerItemClient TargetCharacter;

        protected CinemachineVirtualCamera _virtualCamera;
        protected CinemachineConfiner _confiner;

        protected virtual void Awake()
        {
            _virtualCamera = GetComponent<CinemachineVirtualCamera>();
            _confiner = GetComponent<CinemachineConfiner>();
        }

        public virtual void OnMMEvent(MMCameraEvent cameraEvent)
        {
            // Only these three event types act in this stub and any other leaves the camera
            // unchanged, whereas TopDownEngine's controller also handles requests such as stopping
            // following.
            switch (cameraEvent.EventType)
            {
                case MMCameraEventTypes.SetTargetCharacter:
                    TargetCharacter = cameraEvent.TargetCharacter;
                    break;
                case MMCameraEventTypes.SetConfiner:
                    if (_confiner != null)
                    {
                        _confiner.m_BoundingVolume = cameraEvent.Bounds;
                    }
                    break;
                case MMCameraEventTypes.StartFollowing:
                    if (TargetCharacter != null)
                    {
                        _virtualCamera.Follow = TargetCharacter.CameraTarget.transform;
                    }
                    break;
            }
        }

        protected virtual void OnEnable()
        {
            this.MMEventStartListening<MMCameraEvent>();
        }

        protected virtual void OnDisable()
        {
            this.MMEventStopListening<MMCameraEvent>();
        }
    }
}
