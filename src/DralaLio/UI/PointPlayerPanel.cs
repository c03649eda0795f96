/*
 * Animates one point marker's image and records in activated whether the marker has been shown.
 */
namespace DralaLio.UI {
	using DG.Tweening;
	using UnityEngine;
	
	using BrunoMikoski.AnimationSequencer;
	using UnityEngine.UI;
	
	public class PointPlayerPanel : MonoBehaviour {
		protected Animator animator;
		
		public bool activated = false;

		public Image pointImage;


		void Start() {
			
		}

		public void PlaySpawnAnim() {
			if (animator == null) {
				animator = GetComponent<Animator>();
			}

			// Only the first activation scales the image up. Later calls just keep activated set
			// to true.
			if (!activated) {
				pointImage.transform.DOScale( 1f, 0.2f ).SetEase(Ease.InOutQuad);
			}

			activated = true;
		}

		public void PlayDepopAnim() {
			// This also sets activated, so a later PlaySpawnAnim will not scale the image back up.
			pointImage.transform.DOScale( 0f, 0.2f ).SetEase(Ease.InOutQuad);

			activated = true;
		}
		
		public virtual void PlayPointActiveAnim() {
			if (animator == null) {
				animator = GetComponent<Animator>();
			}

			if (!activated) {
				pointImage.transform.localScale = new Vector3(0.7f, 0.7f, 0.7f);
			}

			activated = true;
		}
		
		

	}
}
