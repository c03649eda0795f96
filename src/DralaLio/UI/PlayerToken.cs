/*
 * Animates a player's token on the score track: its icon, a crown, a sliding rank label, and a
 * one-step bounce. BounceTo starts three tweens at once and returns one of them, which callers use
 * to wait for the step to finish.
 */
namespace DralaLio.UI {
	using DG.Tweening;
	using UnityEngine;
	
	using System.Collections;
	using System.Collections.Generic;
	using BrunoMikoski.AnimationSequencer;
	using UnityEngine.UI;
	using TMPro;
	
	public class PlayerToken : MonoBehaviour {
		public AnimationSequencerController OnGainCrownSequencer;
		public AnimationSequencerController OnLoseCrownSequencer;
		
		public Vector2 rankDisplayRevealPos;

		public RectTransform rankDisplayToken;
		public GameObject crown;
		public Image icon;
		public float bounceHeight = 35f;
		public float stepDur = 0.46f;
		
		public float bounceScaleUp;
		
		private RectTransform _rectTrans;
		public RectTransform MyRectTransform {
			get {
				if (_rectTrans == null) {
					_rectTrans = GetComponent<RectTransform>();
				}

				return _rectTrans;
			}
			set => _rectTrans = value;
		}
		
		private TextMeshProUGUI _rankText;
		public TextMeshProUGUI RankDisplayText {
			get {
				if (_rankText == null) {
					_rankText = GetComponentInChildren<TextMeshProUGUI>();
				}
				return _rankText;
			}
			set => _rankText = value;
		}
		
		public void Awake() {
			// The crown starts hidden at zero scale. SetCrown shows it at once, while GainCrown
			// and LoseCrown play their sequences.
			crown.transform.localScale = Vector3.zero;
		}
		public void SetRank( int rank ) {
			string rankText;
			switch( rank ) {
				case 1: rankText = "1st";break;
				case 2:	rankText = "2nd";break;
				case 3:	rankText = "3rd";break;
				case 4:	rankText = "4th";break;
				// Only 1 to 4 get their own suffix; for example, 21 becomes "21th" and 0 becomes
				// "0th".
				default:	rankText = rank+"th"; break;
			}
			RankDisplayText.text = rankText;
		}
		public IEnumerator RevealRank(int rank) {
			SetRank(rank);
			// The label is reset to the anchor origin and slides to rankDisplayRevealPos over 0.25
			// s, then holds for 0.3 s, so the whole reveal takes 0.55 s.
			rankDisplayToken.anchoredPosition = Vector2.zero;
			yield return rankDisplayToken.DOAnchorPos( rankDisplayRevealPos, 0.25f ).WaitForCompletion();
			yield return new WaitForSeconds( 0.3f );
		}
		
		public void SetIcon( Sprite sprite ) {
			icon.sprite = sprite;
		}
		
		
		public void SetCrown() {
			crown.transform.localScale = Vector3.one; 
		}
		
		public void GainCrown() {
			OnGainCrownSequencer.Play();
		}
		
		public void LoseCrown() {
			OnLoseCrownSequencer.Play();
		}

		public Tween BounceTo(RectTransform target) {
			
			// The Y scale and local Y rise for half a step and yoyo back, so each lasts stepDur.
			// With stepDur 0.46 that is 0.23 s up and 0.23 s down, while X moves linearly over the
			// full 0.46 s.
			var height = transform.DOScaleY( bounceScaleUp, stepDur / 2 ).SetLoops( 2, LoopType.Yoyo ).SetEase( Ease.OutSine );
			var floatY = transform.DOLocalMoveY( bounceHeight, stepDur / 2 ).SetLoops( 2, LoopType.Yoyo ).SetEase( Ease.OutSine );
			var posX = MyRectTransform.DOAnchorPosX( target.anchoredPosition.x, stepDur ).SetEase( Ease.Linear );

			// Because all three tweens run for stepDur, waiting on floatY also covers the scale
			// and X tweens.
			return floatY;
		}

		public void SetAnchoredPos(Vector2 pos) {
			MyRectTransform.anchoredPosition = pos;
		}
	}
}
