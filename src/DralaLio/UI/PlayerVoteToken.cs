/*
 * Shows a voting player's icon and punches its scale when a vote is cast or validated. Each punch
 * first resets the token, so repeated calls start from the same rest state.
 */
namespace DralaLio.UI {
	using DG.Tweening;
	using UnityEngine;
	
	using BrunoMikoski.AnimationSequencer;
	using UnityEngine.UI;
	
	public class PlayerVoteToken : MonoBehaviour
	{
		public PlayerClient player;
		public Image tokenImage;

		[SerializeField] private float scaleMultiplier = 0.1f;
		[SerializeField] private float validatedScaleMultiplier = 0.1f;
		[SerializeField] private float punchDuration = 0.1f;
		public DG.Tweening.Tween voteTween;
		public Vector3 baseScale;

		private void Awake() {
			
		}
		
		public void Initialize( PlayerClient data ) {
			player = data;
			tokenImage.sprite = data.SetupData.Icon;
		}

		[ContextMenu("Animate")]
		public void Animate() {
			// A punch that is still playing is killed at its current value. Scale and rotation are
			// then reset to baseScale and identity, so repeated calls do not build on each other.
			if( voteTween != null && voteTween.IsPlaying() ) {
				voteTween.Kill(false);
				voteTween = null;
			}
			transform.rotation = Quaternion.identity;
			transform.localScale = baseScale;
			voteTween = transform.DOPunchScale( Vector3.one * scaleMultiplier,punchDuration,0,0  );
		}
		
		public void Validate() {
			if( voteTween != null && voteTween.IsPlaying() ) {
				voteTween.Kill(false);
				voteTween = null;
			}
			transform.localScale = baseScale;
			transform.rotation = Quaternion.identity;
			
			voteTween = transform.DOPunchScale( Vector3.one * validatedScaleMultiplier,punchDuration,0,0  );
			
			// With SetUpdate(true) the tween runs on unscaled time, so the punch still plays when
			// Time.timeScale is 0.
			voteTween.SetUpdate(true);
		}
	}
}
