// Stand-in for DOTween: the chained settings (SetEase, SetLoops, SetUpdate, SetDelay, From, OnStart, OnComplete, Insert) and the controls (Kill, Play, Pause, IsActive, IsPlaying, WaitForCompletion).
using UnityEngine;

namespace DG.Tweening
{
    public static class TweenSettingsExtensions
    {
        public static T SetEase<T>(this T t, Ease ease) where T : Tween
        {
            t.ease = ease;
            return t;
        }

        public static T SetLoops<T>(this T t, int loops) where T : Tween
        {
            t.loops = loops == 0 ? 1 : loops;
            return t;
        }

        public static T SetLoops<T>(this T t, int loops, LoopType loopType) where T : Tween
        {
            t.loopType = loopType;
            return t.SetLoops(loops);
        }

        public static T SetUpdate<T>(this T t, bool isIndependentUpdate) where T : Tween
        {
            t.unscaled = isIndependentUpdate;
            return t;
        }

        public static T SetDelay<T>(this T t, float delay) where T : Tween
        {
            t.delay = delay;
            return t;
        }

        public static T OnStart<T>(this T t, TweenCallback action) where T : Tween
        {
            t.onStart = action;
            return t;
        }

        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween
        {
            t.onComplete = action;
            return t;
        }

        // Sets the target to fromValue now; the tween then goes from it to its end value.
        public static Tweener From(this Tweener t, float fromValue)
        {
            t.SetFrom(fromValue);
            return t;
        }

        public static Sequence Insert(this Sequence s, float atPosition, Tween t)
        {
            s.Add(atPosition, t);
            return s;
        }
    }

    public static class TweenExtensions
    {
        public static void Kill(this Tween t, bool complete = false)
        {
            if (t == null || !t.active)
            {
                return;
            }
            if (complete && t.loops >= 0)
            {
                t.GoTo(t.duration * t.loops);
            }
            t.KillTween();
        }

        public static T Play<T>(this T t) where T : Tween
        {
            if (t != null)
            {
                t.playing = t.active;
            }
            return t;
        }

        public static T Pause<T>(this T t) where T : Tween
        {
            if (t != null)
            {
                t.playing = false;
            }
            return t;
        }

        public static bool IsActive(this Tween t)
        {
            return t != null && t.active;
        }

        public static bool IsPlaying(this Tween t)
        {
            return t != null && t.active && t.playing && !t.complete;
        }

        public static CustomYieldInstruction WaitForCompletion(this Tween t)
        {
            return new WaitForTween(t);
        }

        private sealed class WaitForTween : CustomYieldInstruction
        {
            private readonly Tween tween;

            public WaitForTween(Tween tween)
            {
                this.tween = tween;
            }

            public override bool keepWaiting => tween != null && tween.active && !tween.complete;
        }
    }
}
