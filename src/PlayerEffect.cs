/// <summary>
/// Effects on a player; the value is the effect's bit in PlayerItemState.Effects.
/// </summary>
public enum PlayerEffect
{
    Freeze = 0,
    Burn = 1,
    Huge = 2,
    Invincible = 3
}
