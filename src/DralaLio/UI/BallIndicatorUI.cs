/*
 * Turns an arrow toward a target on the ground plane and plays show or hide sequencers when a
 * target appears or goes away. The target is pushed in from outside through
 * UpdateBallIndicatorTarget, and each Update rotates the arrow toward it.
 */
using BrunoMikoski.AnimationSequencer;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace DralaLio.UI
{
    public class BallIndicatorUI : MonoBehaviour
    {
        private Transform ballIndicatorTarget;
        [SerializeField] private Image indicatorIcon;
        /// <summary>
        /// Starts true, so an indicator with no target plays the hide sequence on its first Update.
        /// </summary>
        private bool active = true;
        [SerializeField] private AnimationSequencerController showIcon;
        [SerializeField] private AnimationSequencerController hideIcon;

        public void Update()
        {
            if (ballIndicatorTarget != null)
            {
                if (!active)
                {
                    active = true;
                    showIcon.Play();
                }

                // The offset is flattened to (x, z) before the angle is taken. For example, a
                // target straight along +x gives -90 degrees about z.
                var dirToBall = ballIndicatorTarget.transform.position - transform.position;
                UpdateBallIndicator(new Vector2(dirToBall.x, dirToBall.z));
            }
            else
            {
                if (active)
                {
                    if (ballIndicatorTarget == null)
                    {
                        active = false;
                        hideIcon.Play();
                    }
                }
            }
        }

        public void SetIndicatorColor(Color color)
        {
            indicatorIcon.color = color;
        }

        public void UpdateBallIndicatorTarget(Transform ballIndicatorTarget)
        {
            this.ballIndicatorTarget = ballIndicatorTarget;
        }

        public void UpdateBallIndicator(Vector2 dirToBall)
        {
            var angle = Vector2.SignedAngle(Vector2.up,  dirToBall);

            transform.localEulerAngles = new Vector3(0,0,angle);
        }
    }
}
