/*
 * Attaches a MultiplayerGameMode value to a GameObject and has no behaviour of its own.
 */
using DralaLio;
using UnityEngine;

namespace DralaLio.UI
{
    public class ModeDescription : MonoBehaviour
    {
        public MultiplayerGameMode mode;      
    }
}
