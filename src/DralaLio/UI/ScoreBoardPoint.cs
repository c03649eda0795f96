/*
 * Draws one dot on the score track. Setup picks the dot's scale and its on or off color from its
 * ScoreDotType, using GameType's general data, and gives the image a random tilt. Hide records the
 * current scale and collapses the dot so Reveal can tween it back. Step and landing effects punch
 * the scale and fade the color to the on color.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace DralaLio.UI
{
    public class ScoreBoardPoint : MonoBehaviour
    {
        Vector3 originalScale = Vector3.one;
        public RectTransform tokenAnchor;

        private ScoreDotType type;

        public Image image;
        public Image flag;

        private GameGeneralData gameGeneralData;

        public void Setup(ScoreDotType newType)
        {
            type = newType;
            // The int overload of Random.Range excludes its max, so the angle is 0 to 358 degrees.
            image.transform.localEulerAngles = new Vector3(0, 0, Random.Range(0, 359)); // randomize our image

            gameGeneralData = GameType.Instance.gameGeneralData;

            switch (type)
            {
                case ScoreDotType.Start:
                    image.transform.localScale = new Vector3(1.3f, 1.3f, 1.3f);
                    image.color = gameGeneralData.pointOnColor;
                    flag.gameObject.SetActive(false);
                    break;
                case ScoreDotType.Basic:
                    image.transform.localScale = Vector3.one;
                    image.color = gameGeneralData.pointOffColor;
                    flag.gameObject.SetActive(false);
                    break;
                case ScoreDotType.Special:
                    image.transform.localScale = new Vector3(1.8f, 1.8f, 1.8f);
                    image.color = gameGeneralData.pointOffColor;
                    flag.gameObject.SetActive(false);
                    break;
                case ScoreDotType.Goal:
                    // Goal dots leave the flag untouched; RevealFlag is what shows it.
                    image.transform.localScale = new Vector3(1.3f, 1.3f, 1.83f);
                    image.color = gameGeneralData.pointOffColor;
                    break;
            }
        }

        public void Hide()
        {
            // Call Hide before Reveal; otherwise Reveal scales to the default Vector3.one rather
            // than the size set by the type.
            originalScale = image.transform.localScale;
            image.transform.localScale = Vector3.zero;
            HideFlag();
        }

        public Tween Reveal()
        {
            return image.transform.DOScale(originalScale, 0.6f).SetEase(Ease.OutElastic);
        }

        public void SteppedOn()
        {
            PulseAndLightUp();
        }

        public void LandedOn()
        {
            BigPulseAndLightUp();
        }


        private void HideFlag()
        {
            flag.gameObject.SetActive(false);
        }

        private void ShowFlag()
        {
            flag.gameObject.SetActive(true);
        }

        public Tween RevealFlag()
        {
            ShowFlag();

            // The flag starts at zero and springs to full size in 0.2 seconds.
            flag.transform.localScale = Vector3.zero;
            return flag.transform.DOScale(1, 0.2f).SetEase(Ease.OutElastic);
        }


        public void LightUp()
        {
            // This requires Setup to have run first, because Setup loads gameGeneralData.
            image.color = gameGeneralData.pointOnColor;
        }

        public void PulseAndLightUp()
        {
            // The punch temporarily adds this vector to the scale and oscillates back, with 10
            // vibrations and 0.3 elasticity. The landing version uses a larger 1.5 punch.
            image.transform.DOPunchScale(new Vector3(1.25f, 1.25f, 1.25f), 0.5f, 10, 0.3f);
            image.DOColor(gameGeneralData.pointOnColor, 0.3f);
        }

        public void BigPulseAndLightUp()
        {
            image.transform.DOPunchScale(new Vector3(1.5f, 1.5f, 1.5f), 0.5f, 10, 0.3f);
            image.DOColor(gameGeneralData.pointOnColor, 0.3f);
        }

        public ScoreDotType GetDotType()
        {
            return type;
        }
    }
}
