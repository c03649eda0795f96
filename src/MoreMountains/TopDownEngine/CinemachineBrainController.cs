using UnityEngine;
using MoreMountains.Tools;
using MoreMountains.Feedbacks;
using Cinemachine;

namespace MoreMountains.TopDownEngine
{	
	/// <summary>
	/// This component is meant to be added to a Cinemachine Brain object, and will listen for MMCinemachineBrainEvents
	/// </summary>
	[RequireComponent(typeof(CinemachineBrain))]
	public class CinemachineBrainController : MonoBehaviour, MMEventListener<MMCinemachineBrainEvent>
	{
		/// <summary>
		/// RequireComponent guarantees the brain exists, so the lookup in Awake finds it.
		/// </summary>
		protected CinemachineBrain _brain;
		
		/// <summary>
		/// On awake we grab our CinemachineBrain component
		/// </summary>
		protected virtual void Awake()
		{
			_brain = this.gameObject.GetComponent<CinemachineBrain>();
		}
		
		/// <summary>
		/// Sets the default blend duration to the specified value
		/// </summary>
		/// <param name="newDuration"></param>
		public virtual void SetDefaultBlendDuration(float newDuration)
		{
			// Changes only the default blend; camera pairs that have their own custom blend keep
			// their time.
			_brain.m_DefaultBlend.m_Time = newDuration;
		}
		
		/// <summary>
		/// Catches MMCinemachineBrainEvents and acts on them
		/// </summary>
		/// <param name="cinemachineBrainEvent"></param>
		public virtual void OnMMEvent(MMCinemachineBrainEvent cinemachineBrainEvent)
		{
			// Other event types are ignored.
			switch(cinemachineBrainEvent.EventType)
			{
				case MMCinemachineBrainEventTypes.ChangeBlendDuration:
					SetDefaultBlendDuration (cinemachineBrainEvent.Duration);
					break;
			}
		}

		/// <summary>
		/// On enable we start listening for MMCinemachineBrainEvents
		/// </summary>
		protected virtual void OnEnable()
		{
			// Events sent while this is disabled are missed, and the duration set earlier stays in
			// place.
			this.MMEventStartListening<MMCinemachineBrainEvent>();
		}

		/// <summary>
		/// On disable we stop listening for MMCinemachineBrainEvents
		/// </summary>
		protected virtual void OnDisable()
		{
			this.MMEventStopListening<MMCinemachineBrainEvent>();
		}
	}
}
