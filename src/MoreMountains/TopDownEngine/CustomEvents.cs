/*
 * Defines two event payloads sent through MMEventManager: a camera event carrying a type plus an
 * optional target character and collider bounds, and a Cinemachine brain event carrying a type and
 * a duration. Each static Trigger overwrites all fields of one shared static instance and
 * dispatches it, so no new struct is built per call.
 */
using MoreMountains.Tools;
using UnityEngine;

namespace MoreMountains.TopDownEngine
{	
	/// <summary>
	/// An event to handle the centralization of Camera types (multiple, single, wide, etc)
	/// </summary>
	public struct MMCameraEvent
	{
		public MMCameraEventTypes EventType;
		public PlayerItemClient TargetCharacter;
		public Collider Bounds;
		static MMCameraEvent e;
		public MMCameraEvent(MMCameraEventTypes eventType, PlayerItemClient targetCharacter = null, Collider bounds = null)
		{
			EventType = eventType;
            TargetCharacter = targetCharacter;
            Bounds = bounds;
        }
		public static void Trigger(MMCameraEventTypes eventType, PlayerItemClient targetCharacter = null, Collider bounds = null)
		{
            e.EventType = eventType;
			e.Bounds = bounds;
			e.TargetCharacter = targetCharacter;
            MMEventManager.TriggerEvent(e);
		}
	}
	
	public struct MMCinemachineBrainEvent
	{
		public MMCinemachineBrainEventTypes EventType;
		public float Duration;
		static MMCinemachineBrainEvent e;

		public MMCinemachineBrainEvent(MMCinemachineBrainEventTypes eventType, float duration)
		{
			EventType = eventType;
			Duration = duration;
		}

		public static void Trigger(MMCinemachineBrainEventTypes eventType, float duration)
		{
			e.EventType = eventType;
			// CinemachineBrainController applies Duration as the brain's default blend time when
			// the type is ChangeBlendDuration.
			e.Duration = duration;
			MMEventManager.TriggerEvent(e);
		}
	}
}
