/*
 * Each frame, copies the target's position onto this object but pins its height to 0.05.
 */
using UnityEngine;

public class LightningFollow : MonoBehaviour
{
    public Transform target;

    private void Update()
    {
        if (target == null)
            return;

        var pos = target.position;
        pos.y = 0.05f;

        transform.position = pos;
    }
}
