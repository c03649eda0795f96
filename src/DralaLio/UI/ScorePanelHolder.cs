/*
 * Stacks player score panels from highest to lowest score. GeneratePos builds vertical slots
 * centered on zero. Sort and Reorder repeatedly take the highest-scoring remaining panel, give it
 * the next slot, panelIndex and sibling index, and remove it from the pool. Sort moves the panels
 * instantly and keeps the list's order, while Reorder animates through Translate, stores the new
 * order and waits reorderDuration.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace DralaLio.UI
{
    public class ScorePanelHolder : MonoBehaviour
    {
        public float verticalPadding;

        public List<PlayerScorePanel> playerPanel;

        public float reorderDuration;

        public void Sort()
        {
            List<PlayerScorePanel> unsortedPanel = new List<PlayerScorePanel>();
            // The list must be non-empty, because GetMaxScore reads its first element.
            List<Vector3> posToMove = GeneratePos(playerPanel.Count);

            unsortedPanel.AddRange(playerPanel);

            for (int i = 0; i < playerPanel.Count; i++)
            {
                var panel = GetMaxScore(unsortedPanel);
                panel.transform.localPosition = posToMove[i];

                panel.panelIndex = i;

                panel.transform.SetSiblingIndex(i);

                unsortedPanel.Remove(panel);
            }
        }

        public IEnumerator Reorder(byte player, Dictionary<int, List<byte>> playersByRank)
        {
            List<PlayerScorePanel> unsortedPanel = new List<PlayerScorePanel>();
            List<PlayerScorePanel> sortedPanel = new List<PlayerScorePanel>();


            unsortedPanel.AddRange(playerPanel);

            List<Vector3> posToMove = GeneratePos(playerPanel.Count);

            for (int i = 0; i < playerPanel.Count; i++)
            {
                var panel = GetMaxScore(unsortedPanel, player, playersByRank);
                panel.panelIndex = i;
                panel.Translate(posToMove[i], reorderDuration);

                panel.transform.SetSiblingIndex(i);

                unsortedPanel.Remove(panel);
                sortedPanel.Add(panel);

            }

            // From here on, the list itself is in rank order.
            playerPanel = sortedPanel;

            yield return new WaitForSeconds(reorderDuration);
        }

        /// <summary>
        /// The first strictly higher score wins. On a tie, a panel whose playerId equals playerId
        /// takes the place. For example, with scores [5, 7, 7], ids [0, 1, 2] and playerId 2, the
        /// third panel is chosen. With the default 255, ties keep the earlier panel.
        /// </summary>
        public PlayerScorePanel GetMaxScore(List<PlayerScorePanel> unsorted, byte playerId = 255)
        {
            int max = unsorted[0].score;

            PlayerScorePanel maxScorePanel = unsorted[0];

            for (int i = 1; i < unsorted.Count; i++)
            {
                if (unsorted[i].score > max)
                {
                    maxScorePanel = unsorted[i];
                    max = unsorted[i].score;

                } else if (unsorted[i].score == max && playerId == unsorted[i].playerId)
                {
                    maxScorePanel = unsorted[i];
                }
            }

            return maxScorePanel;
        }


        // pass in player Id to swap panel if both have the same value


        public PlayerScorePanel GetMaxScore(List<PlayerScorePanel> unsorted, byte playerId, Dictionary<int, List<byte>> playersByRank)
        {

            // Returns the last key in enumeration order whose list contains the id, or 0 when no
            // list does.
            int getRankFromId(byte Id)
            {
                int rank = 0;
                foreach (int i in playersByRank.Keys)
                {
                    if(playersByRank[i].Contains(Id))
                    {
                        rank = i;
                    }
                }

                return rank;
            }

            int max = unsorted[0].score;

            PlayerScorePanel maxScorePanel = unsorted[0];

            for (int i = 1; i < unsorted.Count; i++)
            {
                if (unsorted[i].score > max)
                {
                    maxScorePanel = unsorted[i];
                    max = unsorted[i].score;

                }
                else if (unsorted[i].score == max)
                {
                    // A tie goes to the given player only when its rank key is smaller than the
                    // rank key of the current pick.
                    if ( unsorted[i].playerId == playerId && getRankFromId(unsorted[i].playerId) < getRankFromId(maxScorePanel.playerId))
                    {
                        maxScorePanel = unsorted[i];
                    }
                }
            }

            return maxScorePanel;
        }
        /// <summary>
        /// For 2, 3 or 4 panels, the top slot is (count - 1) / 2 paddings above zero, which centers
        /// the stack. For example, 3 panels with a padding of 100 give y = 100, 0 and -100. Any
        /// other count starts at 0 and runs downward.
        /// </summary>
        public List<Vector3> GeneratePos(int count)
        {
            float start = 0;

            // first have to deal with odd and even

            if (count == 2)
            {
                start = verticalPadding / 2;
            }
            else if (count == 3)
            {
                start = verticalPadding;
            }
            else if (count == 4)
            {
                start = verticalPadding * 1.5f;
            }

            List<Vector3> pos = new List<Vector3>();

            for (int i = 0; i < count; i++)
            {
                pos.Add(new Vector3(0, start - i * verticalPadding, 0));
            }

            return pos;

        }
    }
}
