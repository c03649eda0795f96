using MoreMountains.Tools;

/// <summary>
/// Client game event on the MMEventManager bus; Objects holds the payload in trigger order.
/// </summary>
public struct DralaLioClientEvent
{
    public DralaLioEventTypes EventType;
    public object[] Objects;

    public static void Trigger(DralaLioEventTypes eventType, params object[] objects)
    {
        MMEventManager.TriggerEvent(new DralaLioClientEvent { EventType = eventType, Objects = objects ?? new object[0] });
    }
}
