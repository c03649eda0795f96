/*
 * Holds a wanted position; its Start and Update do nothing.
 */
using UnityEngine;

namespace DralaLio.CameraComponents
{
    public class CameraAudioListener : MonoBehaviour
    {
        public Vector3 wantedPos;
        void Start()
        {
        }

        void Update()
        {
        }
    }
}
