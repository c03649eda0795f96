/*
 * Draws a player's aiming UI: a charge icon that turns with the aim and grows and fades with a
 * 0..1 charge value, plus a ring and a ball indicator tinted with the player's ring color. Init
 * must run first: it stores the player item, applies the color and subscribes to the state
 * machine's change event, and OnDestroy unsubscribes. On each state change, entering Kicking shows
 * the icon again at charge 0, and leaving Kicking shrinks it to charge 0 for the listed states and
 * then hides it.
 */
using BrunoMikoski.AnimationSequencer;
using MoreMountains.Tools;
using UnityEngine;
using UnityEngine.UI;

namespace DralaLio.PlayerComponents
{
    public class PlayerCanvas : MonoBehaviour
    {
        [SerializeField] private Image queueIcon;
        [SerializeField] private Transform queueHolder;
        [SerializeField] private DralaLio.UI.BallIndicatorUI ballIndicatorHolder;
        [SerializeField] private Image ring;
        public AnimationCurve chargeSizeCurve;
        public float maxChargeHeight;
        public float minChargeHeight;
        public AnimationCurve chargeAlphaCurve;
        public float minChargeAlpha;
        public float maxChargeAlpha;
        private PlayerItemClient _playerItem;
        public void Init(PlayerItemClient playerItem)
        {
            _playerItem = playerItem;
            var color = _playerItem.Player.SetupData.colorPalette.ringColor;
            queueIcon.color = color;
            ring.color = color;
            ballIndicatorHolder.SetIndicatorColor(color);
            // The handler reads CurrentState and PreviousState from this same state machine, so
            // both must already be updated when OnStateChange is raised.
            _playerItem.StateManager.GetStateMachine().OnStateChange += OnStateChange;
        }

        public void UpdateBallIndicatorTarget(Transform ballIndicatorTarget)
        {
            ballIndicatorHolder.UpdateBallIndicatorTarget(ballIndicatorTarget);
        }

        public void UpdateAimAngle(Vector3 aimDirection)
        {
            // Only x and y of the aim are used. For example, an aim of (1,0,0) gives -90, so the
            // holder turns -90 degrees about z.
            var angle = Vector2.SignedAngle(Vector2.up, (Vector2)aimDirection);
            queueHolder.localEulerAngles = new Vector3(0,0,angle);
        }

        public Vector3 GetAimDirection()
        {
            // Reads the holder's world up axis and drops its y part, so the result lies flat on
            // the xz plane. It is zero only if that axis points straight up or down.
            return new Vector3(queueHolder.up.x,0,queueHolder.up.z).normalized;
        }

        public void UpdateSprite(float t)
        {
            // Maps the curve's output onto the min..max height range. For example, a curve value
            // of 0.5 with min 1 and max 3 gives 0.5*2+1 = 2.
            var newHeight = chargeSizeCurve.Evaluate(t) * (maxChargeHeight - minChargeHeight) + minChargeHeight;
            // The curve value scales maxChargeAlpha directly, so a curve value of 0 makes the icon
            // fully transparent.
            var alpha = chargeAlphaCurve.Evaluate(t) * maxChargeAlpha;
            queueIcon.rectTransform.sizeDelta = new Vector2(queueIcon.rectTransform.sizeDelta.x,newHeight);
            var color = queueIcon.color;
            color.a = alpha;
            queueIcon.color = color;
        }

        public void ResetQueueIcon()
        {
            queueIcon.enabled = true;
            // Charge 0 puts the icon back at the curve's t=0 height and alpha.
            UpdateSprite(0);
        }

        public void Hide()
        {
            queueIcon.enabled = false;
        }
        

        private void OnStateChange()
        {
            var state = _playerItem.StateManager.GetStateMachine().CurrentState;
            var previousState = _playerItem.StateManager.GetStateMachine().PreviousState;
            switch (state)
            {
                case PlayerState.Moving:
                case PlayerState.Idling:
                case PlayerState.Stunned:
                case PlayerState.DecayDeath:
                case PlayerState.Teleporting:
                case PlayerState.Dashing:
                case PlayerState.WaitingForKickReply:
                    if (previousState == PlayerState.Kicking)
                    {
                        UpdateSprite(0);
                    }
                    break;
                case PlayerState.Kicking:
                    ResetQueueIcon();
                    break;
            }

            // This runs after the switch for every state, so leaving Kicking hides the icon even
            // for states that are not listed above.
            if (previousState == PlayerState.Kicking)
            {
                Hide();
            }
        }

        private void OnDestroy()
        {
            // _playerItem is still null if Init never ran, and then there is no subscription to
            // remove.
            if (_playerItem != null)
            {
                _playerItem.StateManager.GetStateMachine().OnStateChange -= OnStateChange;
            }
        }
    }
}
