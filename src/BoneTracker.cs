/*
 * Each frame, while enabled through SetActive, places this object at the target bone's world
 * position plus a fixed offset.
 */
using UnityEngine;

public class BoneTracker : MonoBehaviour
{
    [SerializeField]
    private Transform targetBone;
    [SerializeField]
    private Vector3 offset;

    private bool active;

    public void SetActive(bool isActive)
    {
        active = isActive;
    }

    private void Update()
    {
        if (active)
        {
            transform.position = targetBone.position + offset;
        }
    }
}
