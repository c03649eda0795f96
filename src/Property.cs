using System;

/// <summary>
/// A value whose listeners are told of every assignment, also when the value is the same (callers
/// compare first when they only want changes).
/// </summary>
public class Property<T> : PropertyEvent<T>
{
    private T value;

    public T Value
    {
        get => value;
        set
        {
            this.value = value;
            Fire(value);
        }
    }

    /// <summary>
    /// Adds the listener, then calls it at once with the current value unless fire is false.
    /// </summary>
    public void AddEventAndFire(Action<T> handler, object owner = null, bool fire = true)
    {
        AddEvent(handler, owner);
        if (fire && handler != null)
        {
            handler(value);
        }
    }
}
