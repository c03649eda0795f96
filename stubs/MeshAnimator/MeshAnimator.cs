// Stand-in for FSG Mesh Animator (MeshAnimatorBase, ShaderMeshAnimator): keeps the animation last played by name, its time and whether it is paused (no mesh baking).
using UnityEngine;

namespace FSG.MeshAnimator
{
    public abstract class MeshAnimatorBase : MonoBehaviour
    {
        public MeshRenderer meshRenderer;

        public string CurrentAnimation { get; private set; }
        public float CrossfadeTime { get; private set; }
        public float AnimationTime { get; private set; }
        public bool IsPaused { get; private set; }

        protected virtual void Awake()
        {
            if (!meshRenderer)
            {
                meshRenderer = GetComponent<MeshRenderer>();
            }
        }

        protected virtual void Update()
        {
            if (!IsPaused && CurrentAnimation != null)
            {
                AnimationTime += Time.deltaTime;
            }
        }

        /// <summary>
        /// Play here only records the name and resets the time and pause flag, drawing nothing,
        /// whereas the real Mesh Animator shows the named baked animation.
        /// </summary>
        public virtual void Play(string animationName)
        {
            CurrentAnimation = animationName;
            CrossfadeTime = 0f;
            AnimationTime = 0f;
            IsPaused = false;
        }

        public virtual void Crossfade(string animationName, float fadeTime)
        {
            Play(animationName);
            CrossfadeTime = fadeTime;
        }

        public virtual void Pause()
        {
            IsPaused = true;
        }

        public virtual void RestartAnim()
        {
            AnimationTime = 0f;
        }
    }
}

namespace FSG.MeshAnimator.ShaderAnimated
{
    public class ShaderMeshAnimator : MeshAnimatorBase
    {
    }
}
