/*
 * An empty component; in the code shown it only serves as a position marker that LedScreenCamera
 * looks up.
 */
using UnityEngine;

public class CameraHook : MonoBehaviour
{
    private void Start()
    {
        
    }

    private void Update()
    {
    }
}
