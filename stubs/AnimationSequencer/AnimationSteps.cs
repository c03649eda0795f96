// Stand-in for BrunoMikoski.AnimationSequencer's steps: the step base (name, delay, duration, append/join), GameObjectAnimationStep (sets its target active), DOTweenAnimationStep (runs its actions on its target) and InvokeCallbackAnimationStep.
using System;
using System.Collections.Generic;
using System.Reflection;
using DG.Tweening;
using UnityEngine;
using UnityEngine.Events;

namespace BrunoMikoski.AnimationSequencer
{
    public enum FlowType
    {
        Append,
        Join
    }

    [Serializable]
    public class AnimationStepBase
    {
        public string Name;
        public float Delay;
        public float Duration;
        public FlowType FlowType;

        protected internal virtual void Begin(AnimationSequencerController sequencer)
        {
        }

        protected internal virtual void Finish()
        {
        }

        protected internal virtual void Stop()
        {
        }
    }

    [Serializable]
    public class GameObjectAnimationStep : AnimationStepBase
    {
        public GameObject Target;
        public bool Active = true;

        protected internal override void Begin(AnimationSequencerController sequencer)
        {
            if (Target)
            {
                Target.SetActive(Active);
            }
        }
    }

    [Serializable]
    public class DOTweenAnimationStep : GameObjectAnimationStep
    {
        public DOTweenActionBase[] Actions = new DOTweenActionBase[0];

        [NonSerialized] private List<Tween> tweens = new List<Tween>();

        protected internal override void Begin(AnimationSequencerController sequencer)
        {
            tweens ??= new List<Tween>();
            tweens.Clear();
            if (!Target || Actions == null)
            {
                return;
            }
            foreach (DOTweenActionBase action in Actions)
            {
                Tween tween = action?.CreateTween(Target, Duration);
                if (tween != null)
                {
                    tween.SetUpdate(sequencer.TimeScaleIndependent);
                    tweens.Add(tween);
                }
            }
        }

        protected internal override void Finish()
        {
            EndTweens(true);
        }

        protected internal override void Stop()
        {
            EndTweens(false);
        }

        private void EndTweens(bool complete)
        {
            if (tweens == null)
            {
                return;
            }
            foreach (Tween tween in tweens)
            {
                tween.Kill(complete);
            }
            tweens.Clear();
        }
    }

    [Serializable]
    public class InvokeCallbackAnimationStep : AnimationStepBase
    {
        public UnityEvent Callback = new UnityEvent();
        public UnityEngine.Object Target;
        public string MethodName;

        protected internal override void Begin(AnimationSequencerController sequencer)
        {
            Callback?.Invoke();
            if (Target && !string.IsNullOrEmpty(MethodName))
            {
                MethodInfo method = Target.GetType().GetMethod(MethodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
                if (method == null)
                {
                    throw new MissingMethodException(Target.GetType().Name, MethodName);
                }
                method.Invoke(Target, null);
            }
        }
    }
}
