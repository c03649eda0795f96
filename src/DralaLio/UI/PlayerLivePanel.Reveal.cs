using UnityEngine;

namespace DralaLio.UI
{
    public partial class PlayerLivePanel
    {
        /// <summary>
        /// Shows the revealed player: the panel back upright at its base (mirrored or not) scale,
        /// the smiling face, and the update pulse.
        /// </summary>
        public void Reveal()
        {
            transform.localRotation = Quaternion.identity;
            transform.localScale = originalScale;
            SetSmilingFace();
            if (onUpdateScoreSequencer != null)
            {
                onUpdateScoreSequencer.Play();
            }
        }
    }
}
