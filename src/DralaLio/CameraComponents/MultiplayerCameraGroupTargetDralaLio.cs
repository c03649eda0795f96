/*
 * On the "Load" game event, fills the Cinemachine target group with every player from
 * LevelManagerClient, each with weight 1 and radius 5. It then makes the target camera follow this
 * object. Other events are ignored, and nothing happens without a target group.
 */
using Cinemachine;
using MoreMountains.Tools;
using MoreMountains.TopDownEngine;
using UnityEngine;

namespace DralaLio.CameraComponents
{
    public class MultiplayerCameraGroupTargetDralaLio : MultiplayerCameraGroupTarget
    {
        public override void OnMMEvent(MMGameEvent gameEvent)
        {
            if (gameEvent.EventName == "Load")
            {
                if (_targetGroup == null)
                {
                    return;
                }
                int index = 0;
                
                // The new array is sized to the player count and replaces any earlier targets;
                // index fills it in list order.
                _targetGroup.m_Targets = new CinemachineTargetGroup.Target[SingletonMB<LevelManagerClient>.Instance.PlayersItem.Count];

                foreach (PlayerItemClient playerItem in SingletonMB<LevelManagerClient>.Instance.PlayersItem)
                {
                    var target = new CinemachineTargetGroup.Target();
                    target.weight = 1;
                    target.radius = 5;
                    target.target = playerItem.transform;
                    _targetGroup.m_Targets[index] = target;
                    index++;
                }

                TargetCamera.Follow = transform;
            }
        }
    }
}
