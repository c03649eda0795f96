/// <summary>
/// Kinds of modifier event, set as ModifierEventType on each DralaLioModifierEvent sent.
/// </summary>
public enum DralaLioModifierEventTypes
{
    ModifierAdded,
    ModifierRemoved,
    ModifierReceived
}
