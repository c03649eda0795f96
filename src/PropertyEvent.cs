using System;
using System.Collections.Generic;

/// <summary>
/// Event without argument. Listeners are kept with an owner, so one owner removes all of its
/// listeners at once; a listener removed while the event fires is not called.
/// </summary>
public class PropertyEvent
{
    private class Listener
    {
        public Action Handler;
        public object Owner;
        public bool Removed;
    }

    private readonly List<Listener> listeners = new List<Listener>();

    /// <summary>
    /// With unique set, a handler already listening is not added a second time.
    /// </summary>
    public void AddEvent(Action handler, object owner = null, bool unique = true)
    {
        if (handler == null || (unique && listeners.Exists(l => l.Handler == handler)))
        {
            return;
        }
        listeners.Add(new Listener { Handler = handler, Owner = owner });
    }

    public void RemoveEvent(object owner)
    {
        for (int i = listeners.Count - 1; i >= 0; i--)
        {
            if (owner != null && listeners[i].Owner == owner)
            {
                listeners[i].Removed = true;
                listeners.RemoveAt(i);
            }
        }
    }

    public void Fire()
    {
        Listener[] current = listeners.ToArray();
        for (int i = 0; i < current.Length; i++)
        {
            if (!current[i].Removed)
            {
                current[i].Handler();
            }
        }
    }
}
