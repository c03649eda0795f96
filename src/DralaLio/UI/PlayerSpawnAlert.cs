/*
 * Shows a directional alert that points along a given direction, carries an icon, and blinks its
 * background. It hides itself after lifespan seconds. Both Initialize overloads do the same steps
 * and differ only in where the icon and blink color come from.
 */
namespace DralaLio.UI {
	using DG.Tweening;
	using UnityEngine;
	
	using System.Collections;
	using System.Collections.Generic;
	using BrunoMikoski.AnimationSequencer;
	using UnityEngine.UI;
	
	public class PlayerSpawnAlert : MonoBehaviour {

		public GameObject background;
		public Image playerIcon;
		
		public Sprite footIcon;
		public Sprite tennisIcon;
		public Color ballColor;
		
		public float lifespan;

		Coroutine despawnCoroutine;

		private Vector3 _targetPos;
		
		public AnimationSequencerController showSequence;
		public AnimationSequencerController hideSequence;

		public float blinkDur = 0.2f;
		public Ease blinkEase = Ease.Flash;

		private Color blinkColor;
		
		public void Initialize( Sprite icon, Vector3 dir, Vector3 targetPos, Color color ) {
			_targetPos = targetPos;
			
			SetDir(dir);
			SetIcon( icon );
			
			blinkColor = color;
			
			showSequence.Play();
			
			// The hide is driven by a coroutine, so it does not run if this object is disabled
			// first.
			StartCoroutine( HideAfter( lifespan ) );

			background.GetComponent<Image>().color = Color.white;
			
			// The color is reset to white and then tweened toward blinkColor. A loop count of -1
			// with Yoyo makes it blink back and forth until the tween is killed.
			background.GetComponent<Image>().DOColor( blinkColor, blinkDur ).SetEase( blinkEase ).SetLoops( -1, LoopType.Yoyo );
		}
		
		public void Initialize( bool foot, Vector3 dir, Vector3 targetPos ) {
			_targetPos = targetPos;
			
			SetDir(dir);
			
			if (foot) {
				SetIcon( footIcon );
			}
			else {
				SetIcon(tennisIcon);
			}

			blinkColor = ballColor;
			
			showSequence.Play();
			
			 StartCoroutine( HideAfter( lifespan ) );

			 background.GetComponent<Image>().color = Color.white;
			
			background.GetComponent<Image>().DOColor( blinkColor, blinkDur ).SetEase( blinkEase ).SetLoops( -1, LoopType.Yoyo );


		}

		public void SetDir( Vector3 dir ) {
			// This is the signed angle about Z from up to dir. For example, dir (1,0,0) gives -90,
			// which turns the alert's up axis to the right.
			var angle = Vector3.SignedAngle( Vector3.up, dir, Vector3.forward );
			transform.rotation = Quaternion.Euler( new Vector3( 0, 0, angle ) );
			
			playerIcon.transform.rotation = Quaternion.Euler( Vector3.zero ); // We don't want the playerIcon to rotate when the Alert gets rotated to adjust to the direction
		}
		
		
		public void SetIcon( Sprite icon ) {
			playerIcon.sprite = icon;
		}

		public void SelfDestroy() {
			Destroy( gameObject );
		}

		/// <summary>
		/// Plays the hide sequence after delay seconds. The trailing 3s wait has no effect on anything.
		/// </summary>
		public IEnumerator HideAfter( float delay ) {
			yield return new WaitForSeconds( delay );
			// hideSequence is played here, but the object is not destroyed; SelfDestroy is
			// separate.
			hideSequence.Play();
			yield return new WaitForSeconds( 3f );
		}
		

	}
}
