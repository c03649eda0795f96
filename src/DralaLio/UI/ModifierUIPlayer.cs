/*
 * A point panel that also holds ModifierData and a transparent image. Its PlayPointActiveAnim only
 * fetches the Animator when missing and marks the panel activated, playing no animation.
 */
using DralaLio.Modifiers;
using UnityEngine;
using UnityEngine.UI;

namespace DralaLio.UI
{
    public class ModifierUIPlayer : PointPlayerPanel
    {      
        public  ModifierData modifierData;
        public Image pointImageTransparent;

        public override void PlayPointActiveAnim()
        {
            if (animator == null)
            {
                animator = GetComponent<Animator>();
            }

            activated = true;
        }
    }
}
