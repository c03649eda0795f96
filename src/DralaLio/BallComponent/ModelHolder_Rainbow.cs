/*
 * Model whose color lives in the _BallColor shader property, remembered in wantedColor.
 * ResetMaterial restores the original material, then reapplies that color in play mode when one
 * was set.
 */
using UnityEngine;

namespace DralaLio.BallComponent
{
    public class ModelHolder_Rainbow : ModelHolder
    {
        public Animator deployAnimator;
        
        public override void SetNewColor(Color color)
        {
            wantedColor = color;
            meshRenderer.material.SetColor("_BallColor",wantedColor);
        }

        public override void ResetMaterial()
        {
            base.ResetMaterial();
            if (wantedColor != default && Application.isPlaying)
            {
                meshRenderer.material.SetColor("_BallColor",wantedColor);
            }
        }
    }
}
