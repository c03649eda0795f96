/*
 * Spins its object by rotateVector degrees per second, scaled by frame time, around local or world
 * axes as rotateSpace picks; e.g. (0, 90, 0) gives a quarter turn each second.
 */
using UnityEngine;

namespace EpicToonFX
{
	public class ETFXRotation : MonoBehaviour
	{
		public enum spaceEnum {
			Local,
			World
		}
		public spaceEnum rotateSpace;
		[Header ("Rotate axises by degrees per second")]		
		public Vector3 rotateVector = Vector3.zero;

		void Start ()
		{
		}

		void Update ()
		{
			switch (rotateSpace) {				
				case spaceEnum.Local:
					transform.Rotate (rotateVector * Time.deltaTime);
					break;
				case spaceEnum.World:
					transform.Rotate (rotateVector * Time.deltaTime, Space.World);
					break;	
			}
		}
	}
}
