// Stand-in for DOTween: the DOTween entry (To, Sequence) and the hidden runner that advances every running tween each frame.
using System;
using System.Collections.Generic;
using System.Runtime.ExceptionServices;
using DG.Tweening.Core;
using UnityEngine;

namespace DG.Tweening
{
    public static class DOTween
    {
        private static readonly List<Tween> tweens = new List<Tween>();
        private static DOTweenComponent runner;

        static DOTween()
        {
            Engine.OnReset += () =>
            {
                foreach (Tween tween in tweens)
                {
                    tween.active = false;
                }
                tweens.Clear();
                runner = null;
            };
        }

        public static Tweener To(DOGetter<float> getter, DOSetter<float> setter, float endValue, float duration)
        {
            return new ValueTweener<float>(null, getter, setter, endValue, duration, (a, b, t) => a + (b - a) * t);
        }

        public static Sequence Sequence()
        {
            return new Sequence();
        }

        internal static void Add(Tween tween)
        {
            tweens.Add(tween);
            if (!runner)
            {
                GameObject go = new GameObject("[DOTween]");
                go.hideFlags = HideFlags.HideInHierarchy;
                UnityEngine.Object.DontDestroyOnLoad(go);
                runner = go.AddComponent<DOTweenComponent>();
            }
        }

        // Tweens created during this step first move on the next one; tweens inside a sequence are moved by it.
        // A tween whose target or callback throws is killed, and the first error is rethrown once all have moved.
        internal static void Step()
        {
            ExceptionDispatchInfo error = null;
            float dt = Time.deltaTime;
            float unscaledDt = Time.unscaledDeltaTime;
            foreach (Tween tween in tweens.ToArray())
            {
                if (!tween.active || tween.parent != null)
                {
                    continue;
                }
                try
                {
                    if (tween.TargetGone)
                    {
                        tween.KillTween();
                        continue;
                    }
                    tween.Advance(tween.unscaled ? unscaledDt : dt);
                }
                catch (Exception e)
                {
                    tween.KillTween();
                    error ??= ExceptionDispatchInfo.Capture(e);
                }
            }
            tweens.RemoveAll(t => !t.active || t.parent != null);
            error?.Throw();
        }
    }
}

namespace DG.Tweening.Core
{
    public sealed class DOTweenComponent : MonoBehaviour
    {
        private void Update()
        {
            DOTween.Step();
        }
    }
}
