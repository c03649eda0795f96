/*
 * Draws a flat aiming fan under the ball during a kick. Init places it at the ball and fixes the
 * allowed spread and the starting direction. UpdateAim then follows the ball, turning the
 * indicator and the two bounds and tinting the indicator while it points at a hole. Shoot plays
 * the closing scale tweens and hides the canvas. Initialize sets the base tint that Shoot and
 * UpdateAim return to.
 */
using DG.Tweening;
using FMODUnity;
using UnityEngine;
using UnityEngine.UI;

public class KickAimCanvas : MonoBehaviour
{
    public GameObject kickAimCanvas;
    [SerializeField] Transform AimIndicator;
    [SerializeField] Transform AimRightBound;
    [SerializeField] Transform AimLeftBound;
    [SerializeField] Transform aimBackground;
    [SerializeField] Image aimIndicatorImage;
    [SerializeField] public Image aimRightBoundImage;
    [SerializeField] public Image aimLeftBoundImage;
    [SerializeField] Image aimBackgroundImage;
    bool hitHole;
    Color color;

    float aimMaxAngle;
    float firstAngle;

    public void Initialize(Color color)
    {
        this.color = color;
        aimIndicatorImage.color = color;
        aimRightBoundImage.color = color;
        aimLeftBoundImage.color = color;
        aimBackgroundImage.color = color;
    }

    public void SetActive(bool active)
    {

        kickAimCanvas.SetActive(active);
    }

    public void Init(Vector3 hitBallPosition, float aimMaxAngle, Vector2 aimDirection)
    {
        transform.position = new Vector3(hitBallPosition.x, 0.1f, hitBallPosition.z);

        this.aimMaxAngle = aimMaxAngle;

        // firstAngle stays fixed until the next Init, so the bounds and background stay centred on
        // the starting direction while only the indicator moves.
        firstAngle = Vector2.SignedAngle(Vector2.up, aimDirection);
    }

    public void Shoot()
    {
        // SetUpdate(true) runs these tweens on unscaled time, so they still play when the time
        // scale is zero. Only the left bound's tween hides the canvas, once its 0.12 s are over.
        AimLeftBound.DOScale(1, .12f).From(.2f).SetUpdate(true).OnComplete(() => { SetActive(false); });
        AimRightBound.DOScale(1, .12f).From(.2f).SetUpdate(true);
        AimIndicator.DOScale(1, .09f).From(0).SetUpdate(true);
        // Drops any yellow hole tint at once, and clears hitHole so the next aim at a hole tints
        // again.
        aimIndicatorImage.color = color;
        hitHole = false;
    }

    public void UpdateAim(Vector3 hitBallPosition, Vector2 aimDirection, bool aimHole)
    {
        float angle = Vector2.SignedAngle(Vector2.up, aimDirection);

        transform.position = new Vector3(hitBallPosition.x, 0.1f, hitBallPosition.z);

        AimIndicator.rotation = Quaternion.Euler(90, -angle, 0);
        // Example: with aimMaxAngle 60 and firstAngle 30, the left bound sits at Y -60 and the
        // right bound at Y 0. An indicator at angle 30 gets Y -30, midway between them.
        AimLeftBound.rotation = Quaternion.Euler(90, (-aimMaxAngle / 2) - firstAngle, 0);
        AimRightBound.rotation = Quaternion.Euler(90, (aimMaxAngle / 2) - firstAngle, 0);
        aimBackground.localRotation = Quaternion.Euler(0, 0, firstAngle + (aimMaxAngle / 2));
        // A 60 degree spread gives 60 / 360 ≈ 0.167, so only a sixth of the background image is
        // filled.
        aimBackgroundImage.fillAmount = aimMaxAngle / 360f;

        if (aimHole)
        {
            // hitHole makes the tint tween start only when the hole state changes, not on every
            // frame.
            if (!hitHole)
            {
                hitHole = true;
                aimIndicatorImage.DOColor(Color.yellow, .1f);
            }
        }
        else
        {
            if (hitHole)
            {
                hitHole = false;
                aimIndicatorImage.DOColor(color, .1f);
            }
        }
    }
}
