// Stand-in for DOTween Pro's DOTweenAnimation component: one tween set up in its fields, made in Start, playing while the component is enabled.
using DG.Tweening.Core;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening.Core
{
    public enum DOTweenAnimationType
    {
        None,
        LocalMove,
        LocalRotate,
        Scale,
        PunchScale,
        Color,
        Fade
    }
}

namespace DG.Tweening
{
    public class DOTweenAnimation : MonoBehaviour
    {
        public DOTweenAnimationType animationType = DOTweenAnimationType.Scale;
        public float duration = 1f;
        public float delay;
        public Ease easeType = Ease.OutQuad;
        public int loops = 1;
        public LoopType loopType = LoopType.Restart;
        public bool autoPlay = true;
        public float endValueFloat;
        public Vector3 endValueV3;
        public Color endValueColor = Color.white;
        public Tween tween;

        private void Start()
        {
            if (autoPlay)
            {
                CreateTween();
            }
        }

        public void CreateTween()
        {
            tween.Kill();
            Graphic graphic = GetComponent<Graphic>();
            CanvasGroup group = GetComponent<CanvasGroup>();
            switch (animationType)
            {
                case DOTweenAnimationType.LocalMove:
                    tween = new ValueTweener<Vector3>(transform, () => transform.localPosition, v => transform.localPosition = v, endValueV3, duration, Vector3.LerpUnclamped);
                    break;
                case DOTweenAnimationType.LocalRotate:
                    tween = new ValueTweener<Vector3>(transform, () => transform.localEulerAngles, v => transform.localRotation = Quaternion.Euler(v), endValueV3, duration, Vector3.LerpUnclamped);
                    break;
                case DOTweenAnimationType.Scale:
                    tween = transform.DOScale(endValueV3, duration);
                    break;
                case DOTweenAnimationType.PunchScale:
                    tween = transform.DOPunchScale(endValueV3, duration);
                    break;
                case DOTweenAnimationType.Color:
                    tween = graphic ? graphic.DOColor(endValueColor, duration) : null;
                    break;
                case DOTweenAnimationType.Fade:
                    tween = graphic ? graphic.DOFade(endValueFloat, duration) : group ? group.DOFade(endValueFloat, duration) : null;
                    break;
                default:
                    tween = null;
                    break;
            }
            if (tween == null)
            {
                return;
            }
            if (animationType != DOTweenAnimationType.PunchScale)
            {
                tween.SetEase(easeType);
            }
            tween.SetDelay(delay).SetLoops(loops, loopType);
            if (!isActiveAndEnabled)
            {
                tween.Pause();
            }
        }

        private void OnEnable()
        {
            tween.Play();
        }

        private void OnDisable()
        {
            tween.Pause();
        }

        private void OnDestroy()
        {
            tween.Kill();
        }
    }
}
