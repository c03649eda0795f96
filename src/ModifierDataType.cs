/// <summary>
/// Kinds of modifier named by the server's add, remove and message events.
/// </summary>
public enum ModifierDataType
{
    RocketSnail,
    JinxCurseItemContraint
}
