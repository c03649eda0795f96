/*
 * Spike model whose material swaps replace only the third renderer slot. The array is edited and
 * reassigned because Renderer.materials returns a copy.
 */
using UnityEngine;
using DG.Tweening;

namespace DralaLio.BallComponent
{
    public class ModelHolder_Spike : ModelHolder
    {
        public Animator deployAnimator;

        public override void SetNewMaterial(Material newMat)
        {
            Material[] mats = meshRenderer.materials;
            mats[2] = newMat;
            meshRenderer.materials = mats;
        }
    }
}
