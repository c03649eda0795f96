// Stand-in for DOTween: the ease curves (Penner's equations), mapping a tween's time 0..1 to its eased progress.
using System;
using UnityEngine;

namespace DG.Tweening.Core
{
    internal static class EaseCurves
    {
        private const float HalfPi = Mathf.PI / 2f;

        internal static float Evaluate(Ease ease, float x, float overshoot, float period)
        {
            switch (ease)
            {
                case Ease.Linear: return x;
                case Ease.InSine: return 1f - Mathf.Cos(x * HalfPi);
                case Ease.OutSine: return Mathf.Sin(x * HalfPi);
                case Ease.InOutSine: return -(Mathf.Cos(Mathf.PI * x) - 1f) / 2f;
                case Ease.InQuad: return In(x, 2);
                case Ease.Unset:
                case Ease.OutQuad: return Out(x, 2);
                case Ease.InOutQuad: return InOut(x, 2);
                case Ease.InCubic: return In(x, 3);
                case Ease.OutCubic: return Out(x, 3);
                case Ease.InOutCubic: return InOut(x, 3);
                case Ease.InQuart: return In(x, 4);
                case Ease.OutQuart: return Out(x, 4);
                case Ease.InOutQuart: return InOut(x, 4);
                case Ease.InQuint: return In(x, 5);
                case Ease.OutQuint: return Out(x, 5);
                case Ease.InOutQuint: return InOut(x, 5);
                case Ease.InExpo: return x <= 0f ? 0f : Mathf.Pow(2f, 10f * x - 10f);
                case Ease.OutExpo: return x >= 1f ? 1f : 1f - Mathf.Pow(2f, -10f * x);
                case Ease.InOutExpo:
                    if (x <= 0f || x >= 1f)
                    {
                        return x <= 0f ? 0f : 1f;
                    }
                    return x < 0.5f ? Mathf.Pow(2f, 20f * x - 10f) / 2f : (2f - Mathf.Pow(2f, -20f * x + 10f)) / 2f;
                case Ease.InCirc: return 1f - Mathf.Sqrt(1f - x * x);
                case Ease.OutCirc: return Mathf.Sqrt(1f - (x - 1f) * (x - 1f));
                case Ease.InOutCirc:
                    return x < 0.5f ? (1f - Mathf.Sqrt(1f - 4f * x * x)) / 2f : (Mathf.Sqrt(1f - (2f - 2f * x) * (2f - 2f * x)) + 1f) / 2f;
                case Ease.InBack: return (overshoot + 1f) * x * x * x - overshoot * x * x;
                case Ease.OutBack: return 1f + (overshoot + 1f) * Cube(x - 1f) + overshoot * (x - 1f) * (x - 1f);
                case Ease.InOutBack:
                    float s = overshoot * 1.525f;
                    return x < 0.5f
                        ? 4f * x * x * ((s + 1f) * 2f * x - s) / 2f
                        : ((2f * x - 2f) * (2f * x - 2f) * ((s + 1f) * (2f * x - 2f) + s) + 2f) / 2f;
                case Ease.InElastic: return 1f - Elastic(1f - x, overshoot, period == 0f ? 0.3f : period);
                case Ease.OutElastic: return Elastic(x, overshoot, period == 0f ? 0.3f : period);
                case Ease.InOutElastic:
                    float p = period == 0f ? 0.45f : period;
                    return x < 0.5f ? (1f - Elastic(1f - 2f * x, overshoot, p)) / 2f : (1f + Elastic(2f * x - 1f, overshoot, p)) / 2f;
                case Ease.InBounce: return 1f - Bounce(1f - x);
                case Ease.OutBounce: return Bounce(x);
                case Ease.InOutBounce: return x < 0.5f ? (1f - Bounce(1f - 2f * x)) / 2f : (1f + Bounce(2f * x - 1f)) / 2f;
                // All four Flash eases run this same zigzag here, and period is ignored. In
                // DOTween, period sets how the flashes ease, and the In, Out and InOut variants
                // differ.
                case Ease.Flash:
                case Ease.InFlash:
                case Ease.OutFlash:
                case Ease.InOutFlash: return Flash(x, overshoot);
                default: return x;
            }
        }

        private static float Cube(float v) => v * v * v;

        private static float In(float x, int power) => Mathf.Pow(x, power);

        private static float Out(float x, int power) => 1f - Mathf.Pow(1f - x, power);

        private static float InOut(float x, int power) =>
            x < 0.5f ? Mathf.Pow(2f, power - 1) * Mathf.Pow(x, power) : 1f - Mathf.Pow(2f - 2f * x, power) / 2f;

        private static float Elastic(float x, float amplitude, float period)
        {
            if (x <= 0f || x >= 1f)
            {
                return x <= 0f ? 0f : 1f;
            }
            float a = Math.Max(amplitude, 1f);
            float phase = period / (2f * Mathf.PI) * Mathf.Asin(1f / a);
            return a * Mathf.Pow(2f, -10f * x) * Mathf.Sin((x - phase) * 2f * Mathf.PI / period) + 1f;
        }

        private static float Bounce(float x)
        {
            const float n = 7.5625f;
            const float d = 2.75f;
            if (x < 1f / d)
            {
                return n * x * x;
            }
            if (x < 2f / d)
            {
                x -= 1.5f / d;
                return n * x * x + 0.75f;
            }
            if (x < 2.5f / d)
            {
                x -= 2.25f / d;
                return n * x * x + 0.9375f;
            }
            x -= 2.625f / d;
            return n * x * x + 0.984375f;
        }

        // Goes back and forth between start and end: overshoot is the number of flashes (rounded, at least 1);
        // an even count ends on the start value, an odd count on the end value.
        private static float Flash(float x, float overshoot)
        {
            int flashes = Math.Max(1, Mathf.RoundToInt(overshoot));
            float step = x * flashes;
            int index = Math.Min((int)step, flashes - 1);
            float f = step - index;
            return index % 2 == 0 ? f : 1f - f;
        }
    }
}
