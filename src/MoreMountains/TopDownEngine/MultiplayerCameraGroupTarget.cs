using UnityEngine;
using MoreMountains.Tools;
using Cinemachine;

namespace MoreMountains.TopDownEngine
{	
	/// <summary>
	/// An object you can place in your scene that, on load, fills its target group with every player and makes the virtual camera follow that group.
	/// </summary>
	public class MultiplayerCameraGroupTarget : MonoBehaviour, MMEventListener<MMGameEvent>
	{
		[Header("Multiplayer Camera Group Target")]
		[Tooltip("the virtual camera that will follow the group target")]
		public CinemachineVirtualCamera TargetCamera;

		protected CinemachineTargetGroup _targetGroup;

		/// <summary>
		/// On Awake, we grab our target group, if found
		/// </summary>
		protected virtual void Awake()
		{
			_targetGroup = this.gameObject.GetComponent<CinemachineTargetGroup>();
		}

		public virtual void OnMMEvent(MMGameEvent gameEvent)
		{
			// Only the "Load" game event fills the group. Without a CinemachineTargetGroup on this
			// object nothing changes, including the camera.
			if (gameEvent.EventName == "Load")
			{
				if (_targetGroup == null)
				{
					return;
				}
				int i = 0;
				
				// The array is replaced rather than appended to, so targets from an earlier load
				// are dropped. It is sized to the player count so every slot gets filled.
				_targetGroup.m_Targets = new CinemachineTargetGroup.Target[LevelManagerClient.Instance.PlayersItem.Count];

				foreach (var playerItem in LevelManagerClient.Instance.PlayersItem)
				{
					var newTarget = new CinemachineTargetGroup.Target();
					// Equal weight and zero radius: every player counts the same and is framed by
					// position alone.
					newTarget.weight = 1f;
					newTarget.radius = 0f;
					newTarget.target = playerItem.transform;
					_targetGroup.m_Targets[i] = newTarget;
					i++;
				}
				
				// Following this transform follows the group, because the target group keeps its
				// transform at the group's center.
				TargetCamera.Follow = this.transform;
			}
		}

		/// <summary>
		/// On enable, we start listening for MMGameEvents. You may want to extend that to listen to other types of events.
		/// </summary>
		protected virtual void OnEnable()
		{
			this.MMEventStartListening<MMGameEvent>();	
		}

		/// <summary>
		/// On disable, we stop listening for MMGameEvents. You may want to extend that to stop listening to other types of events.
		/// </summary>
		protected virtual void OnDisable()
		{
			this.MMEventStopListening<MMGameEvent>();	
		}
	}
}
