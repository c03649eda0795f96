/*
 * Turns this object each frame to face along the parent ball's current velocity; the ball is found
 * once in Start.
 */
using DralaLio.BallComponent;
using UnityEngine;

namespace DralaLio.BallComponent
{
    public class TrailOrientation : MonoBehaviour
    {
        ComponentManagerClient ball;
        void Start()
        {
            ball = GetComponentInParent<ComponentManagerClient>();
        }

        void Update()
        {
            Vector3 currentVelocity = ball.CurrentVelocity;
            // Skipped at zero velocity, where LookRotation has no direction, so the last facing is
            // kept.
            if (currentVelocity != Vector3.zero)
            {
                transform.rotation = Quaternion.LookRotation(currentVelocity);
            }
        }
    }
}
