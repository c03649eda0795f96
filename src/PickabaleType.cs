/// <summary>
/// Kinds of pickable objects, encoded in their ids (see PickabaleIdGenerator).
/// </summary>
public enum PickabaleType
{
    Idol,
    Cloner,
    JinxGhost
}
