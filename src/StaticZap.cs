using UnityEngine;

/// <summary>
/// Keeps itself halfway between origin and target, turned around Y to face along that line, every
/// frame.
/// </summary>
public class StaticZap : MonoBehaviour
{
    public Vector3 origin;
    public Transform target;

    public void SetOriginAndTarget(Vector3 newOrigin, Transform newTarget)
    {
        origin = newOrigin;
        target = newTarget;

        SetPosition();
    }

    private void SetPosition()
    {
        if (target == null)
            return;

        var direction = target.position - origin;
        // Example: origin (0,0,0) and target (4,0,2) give middle (2,0,1).
        var middle = origin + direction / 2f;
        transform.position = middle;

        // Measured on the ground plane around world up, so any height difference neither tilts
        // the object nor changes its heading.
        var angle = Vector3.SignedAngle(Vector3.forward, new Vector3(direction.x, 0f, direction.z), Vector3.up);
        transform.eulerAngles = new Vector3(0f, angle, 0f);
    }

    private void Update()
    {
        SetPosition();
    }
}
