/// <summary>
/// Modifiers a ball model can show at once.
/// </summary>
public enum BallModifierType
{
    ICE,
    SPIKE,
    ON_FIRE,
    FREEZE,
    HOT_POTATO
}
