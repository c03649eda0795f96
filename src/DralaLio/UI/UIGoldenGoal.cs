/*
 * Golden-goal UI element that caches the Animator on its own GameObject when Start runs.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using MoreMountains.Tools;

namespace DralaLio.UI
{
    public class UIGoldenGoal : MonoBehaviour
    {
        Animator animator;

        private void Start()
        {
            animator = GetComponent<Animator>();
        }

        public void ActivatePlayer()
        {
        }
    }
}
