/*
 * Holds an empty Start and an empty private UpdateShield, so adding it has no effect.
 */
using UnityEngine;

namespace DralaLio.PlayerComponents{
    public class PlayerShield : MonoBehaviour
    {
        void Start()
        {

        }
        private void UpdateShield()
        {
            
        }
    
    }
}
