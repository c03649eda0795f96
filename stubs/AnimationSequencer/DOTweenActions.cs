// Stand-in for BrunoMikoski.AnimationSequencer's DOTween actions: each makes one tween on the step's target for the step's duration (scale, punch scale, UI graphic colour).
using System;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace BrunoMikoski.AnimationSequencer
{
    [Serializable]
    public class DOTweenActionBase
    {
        public Ease Ease = Ease.OutQuad;

        public Tween CreateTween(GameObject target, float duration)
        {
            Tween tween = GenerateTween(target, duration);
            return tween?.SetEase(Ease);
        }

        protected virtual Tween GenerateTween(GameObject target, float duration)
        {
            return null;
        }
    }

    [Serializable]
    public class ScaleDOTweenAction : DOTweenActionBase
    {
        public Vector3 Scale = Vector3.one;

        protected override Tween GenerateTween(GameObject target, float duration)
        {
            return target.transform.DOScale(Scale, duration);
        }
    }

    [Serializable]
    public class PunchScaleDOTweenAction : DOTweenActionBase
    {
        public Vector3 Punch = Vector3.one * 0.2f;
        public int Vibrato = 10;
        public float Elasticity = 1f;

        protected override Tween GenerateTween(GameObject target, float duration)
        {
            return target.transform.DOPunchScale(Punch, duration, Vibrato, Elasticity);
        }
    }

    [Serializable]
    public class ColorGraphicDOTween : DOTweenActionBase
    {
        public Color Color = Color.white;

        protected override Tween GenerateTween(GameObject target, float duration)
        {
            Graphic graphic = target.GetComponent<Graphic>();
            if (graphic == null)
            {
                return null;
            }
            return graphic.DOColor(Color, duration);
        }
    }
}
