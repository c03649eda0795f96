/*
 * Base for client-side pickables: Spawn picks the subclass from the type PickabaleIdGenerator
 * gives for the id, Init stores the id, and SetState copies a received pose.
 */
using UnityEngine;

public class PickableObjectClient : MonoBehaviour
{
    public byte Id
    {
        get;
        private set;
    }

    public static PickableObjectClient Spawn(byte pickableId, Vector3 position, Quaternion rotation)
    {
        var type = PickabaleIdGenerator.GetType(pickableId);
        switch (type)
        {
            case PickabaleType.Idol:
                return IdolClient.Spawn(pickableId, position, rotation);
            case PickabaleType.Cloner:
                // Cloner and unknown types spawn nothing and return null.
                break;
            case PickabaleType.JinxGhost:
                return JinxGhostClient.Spawn(pickableId, position, rotation);
            default:
                break;
        }
        return null;
    }

    protected virtual void Init(byte pickableId)
    {
        Id = pickableId;
    }

    public void SetState(PickableItemState state)
    {
        transform.position = state.Position;
        transform.rotation = state.Rotation;
    }
}
