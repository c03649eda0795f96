using MoreMountains.Tools;

/// <summary>
/// Game event without payload on the MMEventManager bus.
/// </summary>
public struct DralaLioEvent
{
    public DralaLioEventTypes EventType;

    public static void Trigger(DralaLioEventTypes eventType)
    {
        MMEventManager.TriggerEvent(new DralaLioEvent { EventType = eventType });
    }
}
