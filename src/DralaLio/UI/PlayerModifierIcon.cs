/*
 * Shows a modifier over a player, either as an icon sprite or as text, and plays gain and lose
 * animations on its Animator. Initialized stores the message stack, outlines the text in the
 * owning player's highlight color and enables only the sprite or only the text. Gain cancels any
 * pending destroy and restarts the gain animation from its first frame, at double speed in Goalie
 * mode. DestroyThis destroys the object at the end of the frame through a coroutine that Gain can
 * still stop.
 */
using TMPro;
using UnityEngine;
using MoreMountains.Tools;
using System.Collections;

namespace DralaLio.UI
{
    public class PlayerModifierIcon : MonoBehaviour
    {
        public MessageStack message;
        public SpriteRenderer iconSprite;
        public TextMeshProUGUI text;
        private Animator animator;
        private PlayerItemClient playerItem;

        string gainModName = "GainModifier";
        string loseModName = "LoseModifier";

        public bool isText;
        private Coroutine destroyCoroutine;

        public void Initialized(bool isText, MessageStack message, string newText = "")
        {
            this.message = message;
            // A PlayerItemClient must exist on this object or a parent, because the next lines
            // read its player's palette.
            playerItem = GetComponentInParent<PlayerItemClient>();

            text.text = newText;
            text.outlineColor = playerItem.Player.SetupData.colorPalette.UiHighlight;
            this.isText = isText;

            if(isText)
            {
                iconSprite.enabled = false;
                text.enabled = true;
            }
            else
            {
                iconSprite.enabled = true;
                text.enabled = false;
            }

        }

        public void Gain()
        {
            if(destroyCoroutine != null)
            {
                StopCoroutine(destroyCoroutine);
                destroyCoroutine = null;
            }

            if (GameType.Instance.gameModeData.multiplayerGameMode == MultiplayerGameMode.Goalie)
            {
                // The speed is never reset, so in Goalie mode it stays 2 for Lose as well.
                GetAnimator().speed = 2;
            }

            // Layer -1 and normalized time 0 restart the gain state from its beginning even when
            // it is already playing.
            GetAnimator().Play(gainModName, -1, 0f);            
        }
        public void Lose()
        {
            GetAnimator().Play(loseModName);
        }
        public void DestroyThis()
        {
            StartDestroyCoroutine();
        }
        private void StartDestroyCoroutine()
        {
            destroyCoroutine = StartCoroutine(DestroyCoroutine());

        }

        public IEnumerator DestroyCoroutine()
        {
            // Waiting until the end of the frame lets a Gain in the same frame stop the coroutine
            // before the object is destroyed.
            yield return new WaitForEndOfFrame();
            Destroy(gameObject);
        }

        private Animator GetAnimator()
        {
            if(animator == null)
            {
                animator = GetComponent<Animator>();
            }

            return animator;
        }
    }
}
