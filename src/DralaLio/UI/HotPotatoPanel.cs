using MoreMountains.Tools;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;


namespace DralaLio.UI
{
    /// <summary>
    /// Each icon change bumps the panel to 1.1 scale and back within 0.4 s in total (2 loops of 0.2
    /// s).
    /// </summary>
    public class HotPotatoPanel : MonoBehaviour
    {
        public Image icon;

        private Tween bumpTween;

        public void UpdateIcon(Sprite newIcon)
        {
            icon.sprite = newIcon;
            // A bump still running is completed first, so the new one starts from the original
            // scale.
            if (bumpTween != null && bumpTween.IsActive())
            {
                bumpTween.Kill(true);
            }
            bumpTween = transform.DOScale(1.1f, 0.2f).SetLoops(2, LoopType.Yoyo);
        }
    }
}
