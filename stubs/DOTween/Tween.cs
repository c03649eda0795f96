// Stand-in for DOTween: the tween types (Tween, Tweener, Sequence), their enums and delegates, and how one tween steps through delay, loops and callbacks.
using System;
using System.Collections.Generic;
using DG.Tweening.Core;
using UnityEngine;

namespace DG.Tweening
{
    public delegate void TweenCallback();

    public enum LoopType
    {
        Restart,
        Yoyo,
        Incremental
    }

    public enum RotateMode
    {
        Fast,
        FastBeyond360
    }

    public enum Ease
    {
        Unset,
        Linear,
        InSine, OutSine, InOutSine,
        InQuad, OutQuad, InOutQuad,
        InCubic, OutCubic, InOutCubic,
        InQuart, OutQuart, InOutQuart,
        InQuint, OutQuint, InOutQuint,
        InExpo, OutExpo, InOutExpo,
        InCirc, OutCirc, InOutCirc,
        InElastic, OutElastic, InOutElastic,
        InBack, OutBack, InOutBack,
        InBounce, OutBounce, InOutBounce,
        Flash, InFlash, OutFlash, InOutFlash
    }

    public abstract class Tween
    {
        internal object target;
        internal float duration;
        internal float delay;
        internal float delayElapsed;
        internal float position;
        internal int loops = 1;
        internal LoopType loopType;
        internal Ease ease = Ease.OutQuad;
        internal float overshoot = 1.70158f;
        internal float period;
        internal bool unscaled;
        internal bool started;
        internal bool active = true;
        internal bool playing = true;
        internal bool complete;
        internal Sequence parent;
        private const float Epsilon = 1e-5f;
        internal TweenCallback onStart;
        internal TweenCallback onComplete;

        // An infinite tween inside a sequence counts as one loop.
        internal float FullDuration => delay + duration * Math.Max(loops, 1);

        internal bool TargetGone => target is UnityEngine.Object o && o == null;

        internal abstract void Startup();

        internal abstract void Apply(float easedTime);

        internal void Advance(float dt)
        {
            if (!active || !playing || complete)
            {
                return;
            }
            if (delayElapsed < delay)
            {
                delayElapsed += dt;
                if (delayElapsed < delay - Epsilon)
                {
                    return;
                }
                dt = Math.Max(0f, delayElapsed - delay);
                delayElapsed = delay;
            }
            GoTo(position + dt);
        }

        // Puts the tween at the given time after its delay (loops included).
        internal void GoTo(float pos)
        {
            if (!active)
            {
                return;
            }
            if (TargetGone)
            {
                KillTween();
                return;
            }
            if (!started)
            {
                started = true;
                Startup();
                onStart?.Invoke();
                if (!active)
                {
                    return;
                }
            }
            float full = duration <= 0f ? 0f : loops < 0 ? float.PositiveInfinity : duration * loops;
            bool end = pos >= full - Epsilon;
            if (end && complete)
            {
                return;
            }
            position = end ? full : pos;
            int loop = end ? Math.Max(loops, 1) - 1 : (int)(pos / duration);
            float t = end ? 1f : Mathf.Clamp01(pos / duration - loop);
            bool backwards = loopType == LoopType.Yoyo && loop % 2 == 1;
            float eased = EaseCurves.Evaluate(ease, backwards ? 1f - t : t, overshoot, period);
            Apply(loopType == LoopType.Incremental ? eased + loop : eased);
            if (!end)
            {
                complete = false;
            }
            else if (!complete)
            {
                complete = true;
                onComplete?.Invoke();
                if (parent == null)
                {
                    KillTween();
                }
            }
        }

        internal virtual void KillTween()
        {
            active = false;
            playing = false;
        }
    }

    public abstract class Tweener : Tween
    {
        internal abstract void SetFrom(float value);
    }

    // A tween of one value through a getter and a setter; lerp gives the value at an eased time (unclamped, for overshooting eases).
    internal sealed class ValueTweener<T> : Tweener
    {
        private readonly DOGetter<T> getter;
        private readonly DOSetter<T> setter;
        private readonly Func<T, T, float, T> lerp;
        private readonly T end;
        private T start;
        private bool hasFrom;

        internal ValueTweener(object target, DOGetter<T> getter, DOSetter<T> setter, T end, float duration, Func<T, T, float, T> lerp)
        {
            this.target = target;
            this.getter = getter;
            this.setter = setter;
            this.end = end;
            this.duration = duration;
            this.lerp = lerp;
            DOTween.Add(this);
        }

        internal override void Startup()
        {
            if (!hasFrom)
            {
                start = getter();
            }
        }

        internal override void Apply(float easedTime)
        {
            setter(lerp(start, end, easedTime));
        }

        /// <summary>
        /// Only float, Vector2 and Vector3 tweens can take a From value here. For a Color or
        /// Quaternion tween the cast throws InvalidCastException, while DOTween's From(float) on a
        /// color tween sets just its alpha.
        /// </summary>
        internal override void SetFrom(float value)
        {
            object boxed = typeof(T) == typeof(Vector3) ? new Vector3(value, value, value) : typeof(T) == typeof(Vector2) ? new Vector2(value, value) : (object)value;
            start = (T)boxed;
            hasFrom = true;
            setter(start);
        }
    }

    public sealed class Sequence : Tween
    {
        private readonly List<KeyValuePair<float, Tween>> children = new List<KeyValuePair<float, Tween>>();

        internal Sequence()
        {
            ease = Ease.Linear;
            DOTween.Add(this);
        }

        internal void Add(float atPosition, Tween tween)
        {
            tween.parent = this;
            children.Add(new KeyValuePair<float, Tween>(atPosition, tween));
            duration = Math.Max(duration, atPosition + tween.FullDuration);
        }

        internal override void Startup()
        {
        }

        // Children start (and read their start values) when the sequence's time reaches them, in insertion order.
        internal override void Apply(float easedTime)
        {
            float time = easedTime * duration;
            foreach (KeyValuePair<float, Tween> child in children.ToArray())
            {
                float local = time - child.Key - child.Value.delay;
                if (local >= 0f || child.Value.started)
                {
                    child.Value.GoTo(Math.Max(local, 0f));
                }
            }
        }

        internal override void KillTween()
        {
            base.KillTween();
            foreach (KeyValuePair<float, Tween> child in children)
            {
                child.Value.KillTween();
            }
        }
    }
}

namespace DG.Tweening.Core
{
    public delegate T DOGetter<out T>();

    public delegate void DOSetter<in T>(T pNewValue);
}

// The scripts only import this namespace.
namespace DG.Tweening.Plugins.Options
{
}
