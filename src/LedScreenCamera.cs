/*
 * At Start, moves this object once to the position of the scene's CameraHook, which must exist.
 */
using Shapes;
using UnityEngine;

public class LedScreenCamera : MonoBehaviour
{
    private void Start()
    {
        transform.position = FindObjectOfType<CameraHook>().transform.position;
    }
}
