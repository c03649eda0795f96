/*
 * Player model that puts new textures on _MainTex instead of the base class's _Color.
 */
using UnityEngine;

namespace DralaLio.BallComponent
{
    public class PlayerModelHolder : ModelHolder
    {
        public override void SetNewTexture(Texture texture)
        {
            meshRenderer.material.SetTexture("_MainTex", texture);
        }
    }
}
