/// <summary>
/// What a kick targets (PlayerKickState.TargetBallType); 0 is no target.
/// </summary>
public enum ComponentType : byte
{
    Player = 1,
    Ball = 2
}
