// Stand-in for DOTween: the shortcut tweens the scripts call on Transform, RectTransform, UI Graphic (Image, TextMeshProUGUI), Material and CanvasGroup.
using DG.Tweening.Core;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    public static class ShortcutExtensions
    {
        public static Tweener DOScale(this Transform target, Vector3 endValue, float duration)
        {
            return new ValueTweener<Vector3>(target, () => target.localScale, v => target.localScale = v, endValue, duration, Vector3.LerpUnclamped);
        }

        public static Tweener DOScale(this Transform target, float endValue, float duration)
        {
            return target.DOScale(new Vector3(endValue, endValue, endValue), duration);
        }

        public static Tweener DOScaleY(this Transform target, float endValue, float duration)
        {
            return Float(target, () => target.localScale.y, y =>
            {
                Vector3 s = target.localScale;
                s.y = y;
                target.localScale = s;
            }, endValue, duration);
        }

        public static Tweener DOLocalMoveX(this Transform target, float endValue, float duration)
        {
            return Float(target, () => target.localPosition.x, x =>
            {
                Vector3 p = target.localPosition;
                p.x = x;
                target.localPosition = p;
            }, endValue, duration);
        }

        public static Tweener DOLocalMoveY(this Transform target, float endValue, float duration)
        {
            return Float(target, () => target.localPosition.y, y =>
            {
                Vector3 p = target.localPosition;
                p.y = y;
                target.localPosition = p;
            }, endValue, duration);
        }

        // Fast takes the shortest way to the end rotation; FastBeyond360 turns through the Euler angles as given (360 is a full turn).
        public static Tweener DORotate(this Transform target, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast)
        {
            if (mode == RotateMode.FastBeyond360)
            {
                return new ValueTweener<Vector3>(target, () => target.eulerAngles, v => target.rotation = Quaternion.Euler(v), endValue, duration, Vector3.LerpUnclamped);
            }
            return new ValueTweener<Quaternion>(target, () => target.rotation, q => target.rotation = q, Quaternion.Euler(endValue), duration, Quaternion.SlerpUnclamped);
        }

        // Punches go out by punch and swing back in vibrato + 1 shrinking half-waves (the backswings scaled by elasticity), ending on the start value.
        public static Tweener DOPunchScale(this Transform target, Vector3 punch, float duration, int vibrato = 10, float elasticity = 1f)
        {
            return new ValueTweener<Vector3>(target, () => target.localScale, v => target.localScale = v, punch, duration,
                (start, p, t) => start + p * Punch(t, vibrato, elasticity)).SetEase(Ease.Linear);
        }

        public static Tweener DOPunchRotation(this Transform target, Vector3 punch, float duration, int vibrato = 10, float elasticity = 1f)
        {
            return new ValueTweener<Quaternion>(target, () => target.localRotation, q => target.localRotation = q, Quaternion.identity, duration,
                (start, unused, t) => start * Quaternion.Euler(punch * Punch(t, vibrato, elasticity))).SetEase(Ease.Linear);
        }

        public static Tweener DOAnchorPos(this RectTransform target, Vector2 endValue, float duration)
        {
            return new ValueTweener<Vector2>(target, () => target.anchoredPosition, v => target.anchoredPosition = v, endValue, duration, Vector2.LerpUnclamped);
        }

        public static Tweener DOAnchorPosX(this RectTransform target, float endValue, float duration)
        {
            return Float(target, () => target.anchoredPosition.x, x =>
            {
                Vector2 p = target.anchoredPosition;
                p.x = x;
                target.anchoredPosition = p;
            }, endValue, duration);
        }

        public static Tweener DOColor(this Graphic target, Color endValue, float duration)
        {
            return new ValueTweener<Color>(target, () => target.color, c => target.color = c, endValue, duration, LerpColor);
        }

        public static Tweener DOFade(this Graphic target, float endValue, float duration)
        {
            return Float(target, () => target.color.a, a =>
            {
                Color c = target.color;
                c.a = a;
                target.color = c;
            }, endValue, duration);
        }

        public static Tweener DOColor(this Material target, Color endValue, float duration)
        {
            return new ValueTweener<Color>(target, () => target.color, c => target.color = c, endValue, duration, LerpColor);
        }

        public static Tweener DOFade(this Material target, float endValue, float duration)
        {
            return Float(target, () => target.color.a, a =>
            {
                Color c = target.color;
                c.a = a;
                target.color = c;
            }, endValue, duration);
        }

        public static Tweener DOFade(this CanvasGroup target, float endValue, float duration)
        {
            return Float(target, () => target.alpha, a => target.alpha = a, endValue, duration);
        }

        private static Tweener Float(Object target, DOGetter<float> getter, DOSetter<float> setter, float endValue, float duration)
        {
            return new ValueTweener<float>(target, getter, setter, endValue, duration, (a, b, t) => a + (b - a) * t);
        }

        private static Color LerpColor(Color a, Color b, float t)
        {
            return new Color(a.r + (b.r - a.r) * t, a.g + (b.g - a.g) * t, a.b + (b.b - a.b) * t, a.a + (b.a - a.a) * t);
        }

        /// <summary>
        /// The number of swings here is set by vibrato alone, whatever the duration, and each swing
        /// is a sine arc. DOTween builds a punch from straight segments whose count grows with
        /// vibrato times duration.
        /// </summary>
        private static float Punch(float t, int vibrato, float elasticity)
        {
            if (t <= 0f || t >= 1f)
            {
                return 0f;
            }
            int halfWaves = vibrato + 1;
            float step = t * halfWaves;
            int index = (int)step;
            float wave = Mathf.Sin((step - index) * Mathf.PI) * (halfWaves - index) / halfWaves;
            return index % 2 == 0 ? wave : -wave * elasticity;
        }
    }
}
