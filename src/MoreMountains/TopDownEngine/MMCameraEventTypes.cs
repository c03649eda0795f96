/*
 * Event kind enums for camera control and for changing the Cinemachine brain's blend duration.
 */
namespace MoreMountains.TopDownEngine
{
    public enum MMCameraEventTypes
    {
        SetTargetCharacter,
        SetConfiner,
        StartFollowing,
        StopFollowing,
        RefreshPosition,
        ResetPriorities
    }

    public enum MMCinemachineBrainEventTypes
    {
        ChangeBlendDuration
    }
}
