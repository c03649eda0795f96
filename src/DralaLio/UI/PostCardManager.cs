/*
 * Runs a three-lane carousel of ModePostcard instances. Initialized spawns a left, a center and a
 * right card, each offset sideways by sidePostcardDistance plus half the card's background width,
 * and shrinks them all to zero. NextMode and PreviousMode tween two cards into new lanes with
 * DOTween, jump the third card to the free lane, and rotate the postcards list so that index 1 is
 * always the center card. ShowCard and HideCard scale the cards in and out, creating them first if
 * needed.
 */
using DG.Tweening;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace DralaLio.UI
{
    public class PostCardManager : MonoBehaviour
    {
        public ModePostcard postcardPrefab;

        List<ModePostcard> postcards;
        List<Vector3> postcardpos;

        [SerializeField]
        private float sidePostcardDistance = 1300;

        [SerializeField]
        private float changePostcardDuration;

        [SerializeField]
        Vector3 rotationAmount;

        public bool isSinglePlayer;

        [ContextMenu("SpawnPostCard")]
        public void Initialized()
        {
            postcards= new List<ModePostcard>();
            postcardpos= new List<Vector3>();
            ModePostcard postcard = Instantiate(postcardPrefab, transform);
            postcard.isSinglePlayer = isSinglePlayer;

            // Places the card's edge sidePostcardDistance away from the center. For example, a
            // distance of 1300 with an 800-wide background gives x = -1700.
            Vector3 left = new Vector3(-sidePostcardDistance - postcard.postCardBackGround.rectTransform.sizeDelta.x/2, 0, postcard.transform.position.z);
            postcard.transform.localPosition = left;
            postcardpos.Add(left);

            postcards.Add(postcard); 

            // center
            Vector3 posMid = new Vector3(0, 0, 0);
            // The center card keeps the prefab's local position; only (0,0,0) is recorded as its
            // lane.
            postcard = Instantiate(postcardPrefab, transform);
            postcard.isSinglePlayer = isSinglePlayer;

            postcardpos.Add(posMid);

            postcards.Add(postcard);

            // right

            postcard = Instantiate(postcardPrefab, transform);
            postcard.isSinglePlayer = isSinglePlayer;
            Vector3 right = new Vector3(sidePostcardDistance + postcard.postCardBackGround.rectTransform.sizeDelta.x / 2, 0, postcard.transform.position.z);
            postcard.transform.localPosition = right;

            postcardpos.Add(right);
            postcards.Add(postcard);

            // All cards start invisible at zero scale until ShowCard grows them.
            CardReset();
        }

        /// <summary>
        /// Assigns modes in lane order: left, center, then right. Each entry must be a
        /// MultiplayerModeData or the cast throws, and more than three modes would index past the
        /// card list.
        /// </summary>
        public void UpdatePostCard(List<GameModeData> modes)
        {
            if (postcards == null || postcards.Count <= 0) return;
            
            for(int i = 0; i < modes.Count; i++)
            {
                postcards[i].SetIllustration(modes[i].illustration);
                postcards[i].SetGameMode(((MultiplayerModeData)modes[i]).multiplayerGameMode);
            }
        }

        public ModePostcard GetCurrentPostCard()
        {
            // Index 1 is always the center lane, because both swaps rebuild the list in lane
            // order.
            return postcards[1];
        }

        public void StartSimulateNextMOde()
        {
            StartCoroutine(SimulateNextMode());
        }

        /// <summary>
        /// Cycles the carousel forever, waiting 2 seconds past each slide; it runs until the
        /// coroutine is stopped.
        /// </summary>
        public IEnumerator SimulateNextMode()
        {
            while (true)
            {
                PreviousMode();

                yield return new WaitForSeconds(changePostcardDuration + 2);
            }
        }

        /// <summary>
        /// Shifts the cards to the right. The list [A, B, C] becomes [C, A, B]: A slides to the
        /// center, B slides to the right, and C jumps instantly to the left. Each moving card tilts
        /// to -rotationAmount during the first half of the slide and straightens during the second
        /// half. Only the center-to-right sequence is returned.
        /// </summary>
        public Sequence NextMode()
        {
            // swapping order
            List<ModePostcard> sortedpostcard = new List<ModePostcard>();

            sortedpostcard.Add(postcards[2]);
            sortedpostcard.Add(postcards[0]);
            sortedpostcard.Add(postcards[1]);

            // left lane shifts to mid lane
            ModePostcard card = postcards[0];
            Sequence leftLaneSlide = DOTween.Sequence();
            leftLaneSlide.Insert(0, card.transform.DOLocalMoveX(postcardpos[1].x, changePostcardDuration));
            leftLaneSlide.Insert(0, card.transform.DORotate(-rotationAmount, changePostcardDuration / 2));
            leftLaneSlide.Insert(changePostcardDuration / 2, card.transform.DORotate(Vector3.zero, changePostcardDuration / 2));

            // middle lane goes into right lane

            card = postcards[1];

            Sequence midLaneSlide = DOTween.Sequence();
            midLaneSlide.Insert(0, card.transform.DOLocalMoveX(postcardpos[2].x, changePostcardDuration));
            midLaneSlide.Insert(0, card.transform.DORotate(-rotationAmount, changePostcardDuration/2));
            midLaneSlide.Insert(changePostcardDuration/2, card.transform.DORotate(Vector3.zero, changePostcardDuration / 2));

            // move to left lane
            postcards[2].transform.localPosition = postcardpos[0];


            postcards = sortedpostcard;

            return midLaneSlide;
        }

        /// <summary>
        /// Mirror of NextMode. The list [A, B, C] becomes [B, C, A]: B slides to the left, C slides
        /// to the center, and A jumps to the right. The cards tilt toward +rotationAmount instead.
        /// </summary>
        public Sequence PreviousMode()
        {
            // swapping order
            List<ModePostcard> sortedpostcard = new List<ModePostcard>();

            sortedpostcard.Add(postcards[1]);
            sortedpostcard.Add(postcards[2]);
            sortedpostcard.Add(postcards[0]);

            // slide horizontal left and rotate y right & 

            // middle lane goes into left lane
            ModePostcard card = postcards[1];
            Sequence leftLaneSlide = DOTween.Sequence();
            leftLaneSlide.Insert(0, card.transform.DOLocalMoveX(postcardpos[0].x, changePostcardDuration));
            leftLaneSlide.Insert(0, card.transform.DORotate(rotationAmount, changePostcardDuration / 2));
            leftLaneSlide.Insert(changePostcardDuration / 2, card.transform.DORotate(Vector3.zero, changePostcardDuration / 2));

            // right lane shifts to mid lane;
            card = postcards[2];
            Sequence midLaneSlide = DOTween.Sequence();
            midLaneSlide.Insert(0, card.transform.DOLocalMoveX(postcardpos[1].x, changePostcardDuration));
            midLaneSlide.Insert(0, card.transform.DORotate(rotationAmount, changePostcardDuration / 2));
            midLaneSlide.Insert(changePostcardDuration / 2, card.transform.DORotate(Vector3.zero, changePostcardDuration / 2));

            // move to right lane
            postcards[0].transform.localPosition = postcardpos[2];

            postcards = sortedpostcard;

            return midLaneSlide;

        }

        public void CardReset()
        {
            for (int i = 0; i < postcards.Count; i++)
            {
                postcards[i].transform.localScale = Vector3.zero;
            }
        }

        [ContextMenu("ShowCard")]
        public void ShowCard(bool singlePlayer = false)
        {
            // The flag is set on every card before ShowMedals, because ShowMedals reads it.
            isSinglePlayer = singlePlayer;

            if (postcards == null)
            {
                Initialized();
            }

            for (int i = 0;i < postcards.Count; i++)
            {
                postcards[i].isSinglePlayer = singlePlayer;
                postcards[i].ShowMedals();
                // OutBack overshoots slightly past full size before settling over half a second.
                postcards[i].transform.DOScale(1, 0.5f).SetEase(Ease.OutBack);
            }
        }

        public void HideCard()
        {
            if (postcards == null)
            {
                Initialized();
            }

            for (int i = 0; i < postcards.Count; i++)
            {
                postcards[i].transform.DOScale(0, 0.5f);
            }
        }
    }
}
