/*
 * Gives a ball, or a player when isPlayer is set, a countdown look. Blink starts a looping
 * countdown sound and a tween that flashes the material toward red. Explosion and OnDisable stop
 * the sound, kill the tween and restore the material. StartTimer only stops the ball sound and
 * resets the ball material. Sibling components are fetched on first use and cached.
 */
using DG.Tweening;
using DralaLio.BallComponent;
using UnityEngine;

public class TimerExploseBallClient : MonoBehaviour
{
    public MeshRenderer meshRenderer;
    public SkinnedMeshRenderer skinnedMeshRenderer;
    Tween tween;

    public bool isPlayer;

    BallItemClient ballItem;
    PlayerItemClient playerItem;

    public void OnEnable()
    {
    }

    /// <summary>
    /// Takes the ball path whatever isPlayer is, so it needs a BallItemClient on this object.
    /// </summary>
    public void StartTimer()
    {
        GetBallItem().BallSoundManager.StopContiniousCountdownSound();
        GetBallItem().ModelHolderManager.ResetMaterial(true);
    }

    public void Blink()
    {
        if (isPlayer)
        {
            GetPlayerItem().PlayerSoundManager.PlayContiniousCountdownSound();

            // Any running tween is killed first so repeated Blink calls don't stack flashing
            // loops.
            if (tween != null)
            {
                tween.Kill();
                tween = null;
            }

            // Each half cycle lasts 0.1 s; -1 loops with Yoyo flashes to red and back until the
            // tween is killed.
            tween = skinnedMeshRenderer.material.DOColor(Color.red, 0.1f).SetEase(Ease.Flash).SetLoops(-1, LoopType.Yoyo);
        }
        else
        {
            GetBallItem().BallSoundManager.PlayContiniousCountdownSound();
            if (tween != null)
            {
                tween.Kill();
                tween = null;
            }

            tween = meshRenderer.material.DOColor(Color.red, 0.1f).SetEase(Ease.Flash).SetLoops(-1, LoopType.Yoyo);
        }

    }

    public void Explosion()
    {
        if (isPlayer)
        {
            GetPlayerItem().PlayerSoundManager.StopContiniousCountdownSound();
            // The player's colour is set straight to white, while the ball path leaves restoring
            // to ResetMaterial.
            skinnedMeshRenderer.material.color = Color.white;
        }
        else
        {
            GetBallItem().BallSoundManager.StopContiniousCountdownSound();
            GetBallItem().ModelHolderManager.ResetMaterial(true);
        }

        if (tween != null)
        {
            tween.Kill();
            tween = null;
        }
    }
    /// <summary>
    /// Repeats the Explosion cleanup so a disabled object keeps no sound or tween running.
    /// </summary>
    private void OnDisable()
    {
        if (isPlayer)
        {
            GetPlayerItem().PlayerSoundManager.StopContiniousCountdownSound();
            skinnedMeshRenderer.material.color = Color.white;
        }
        else
        {
            GetBallItem().BallSoundManager.StopContiniousCountdownSound();
            GetBallItem().ModelHolderManager.ResetMaterial(true);
        }

        if (tween != null)
        {
            tween.Kill();
            tween = null;
        }
    }

    BallItemClient GetBallItem()
    {
        // Looked up once, then reused.
        if (ballItem == null)
        {
            ballItem = GetComponent<BallItemClient>();
        }
        return ballItem;
    }
    PlayerItemClient GetPlayerItem()
    {
        if (playerItem == null)
        {
            playerItem = GetComponent<PlayerItemClient>();
        }
        return playerItem;
    }

}
