/*
 * Shows the same sprite on a left and a right icon and pulses both whenever the sprite changes.
 * Awake records the left icon's starting scale as the rest size and hides both icons. SetIcon
 * shows them on first use, assigns the sprite to both and starts the pulse. StartIconJumpTween
 * kills any running pulses, resets both icons to the recorded size and starts a punch-scale on
 * each.
 */
using DG.Tweening;
using MoreMountains.Tools;
using UnityEngine;
using UnityEngine.UI;

namespace DralaLio.UI
{
    public class JinxedScreenUI : MonoBehaviour
    {
        public Image rightIcon;
        public Image leftIcon;

        public Tween tweenPulseRight;
        public Tween tweenPulseLeft;

        private Vector3 originalSize;
        public float punchSize;
        public float punchDuration;


        public void Awake()
        {
            // Only the left icon's scale is read, and the right icon is also reset to this value.
            originalSize = leftIcon.rectTransform.localScale;

            rightIcon.gameObject.SetActive(false);
            leftIcon.gameObject.SetActive(false);
        }
        public void SetIcon(Sprite icon)
        {
            // Both icons are switched together, so checking the right one stands for both.
            if (!rightIcon.gameObject.activeInHierarchy)
            {
                
                rightIcon.gameObject.SetActive(true);
                leftIcon.gameObject.SetActive(true);
            }
            rightIcon.sprite = icon;            
            leftIcon.sprite = icon;

            StartIconJumpTween();
        }

        public void StartIconJumpTween()
        {

            if (tweenPulseRight != null && tweenPulseRight.IsActive())
            {
                tweenPulseRight.Kill();
                tweenPulseRight = null;
            }

            if (tweenPulseLeft != null && tweenPulseLeft.IsActive())
            {
                tweenPulseLeft.Kill();
                tweenPulseLeft = null;
            }

            // Resetting before each punch stops repeated calls from building on a scale left by an
            // interrupted pulse.
            leftIcon.rectTransform.localScale = originalSize;
            rightIcon.rectTransform.localScale = originalSize;

            // The third argument asks DOTween for 5 vibrations within punchDuration.
            tweenPulseRight = rightIcon.rectTransform.DOPunchScale(Vector3.one * punchSize, punchDuration, 5);
            tweenPulseLeft = leftIcon.rectTransform.DOPunchScale(Vector3.one * punchSize, punchDuration, 5);

        }
    }
}
