using UnityEngine;

/// <summary>
/// A pickable object in a snapshot.
/// </summary>
public struct PickableItemState
{
    public Vector3 Position;
    public Quaternion Rotation;
}
