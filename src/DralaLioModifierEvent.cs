using DralaLio.Modifiers;
using MoreMountains.Tools;

/// <summary>
/// Modifier gained or lost by a player; Objects holds the ModifierData and the player id (byte).
/// </summary>
public struct DralaLioModifierEvent
{
    public DralaLioModifierEventTypes ModifierEventType;
    public object[] Objects;

    public static void TriggerModifier(DralaLioModifierEventTypes modifierEventType, ModifierData modifierData, byte playerId)
    {
        MMEventManager.TriggerEvent(new DralaLioModifierEvent { ModifierEventType = modifierEventType, Objects = new object[] { modifierData, playerId } });
    }
}
