/*
 * Wraps one model's renderer and keeps its original material so it can be restored. Subclasses
 * override how textures, materials and colors are applied; the base ignores color changes.
 */
using UnityEngine;
using DG.Tweening;

namespace DralaLio.BallComponent
{
    public class ModelHolder : MonoBehaviour
    {
        public Renderer meshRenderer;
        public Material originalMaterial;
        public Texture originalTexture;
        public Color wantedColor;
        
        public virtual void SetNewTexture(Texture texture)
        {
            meshRenderer.material.SetTexture("_Color", texture);
        }

        public virtual void SetNewMaterial(Material newMat)
        {
            meshRenderer.material = newMat;
        }
        public virtual void SetNewColor(Color color)
        {
        }

        public virtual void ResetMaterial()
        {
            SetNewMaterial(originalMaterial);
        }
    }
}
