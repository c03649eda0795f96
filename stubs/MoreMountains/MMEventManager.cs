// Stand-in for MoreMountains.Tools' event system: a typed event bus (MMEventManager), its listener interface, the start/stop listening extensions and MMGameEvent.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace MoreMountains.Tools
{
    public interface MMEventListenerBase
    {
    }

    public interface MMEventListener<T> : MMEventListenerBase
    {
        void OnMMEvent(T eventType);
    }

    public static class MMEventManager
    {
        private static readonly Dictionary<Type, List<MMEventListenerBase>> subscribers = new Dictionary<Type, List<MMEventListenerBase>>();

        static MMEventManager()
        {
            Engine.OnReset += () => subscribers.Clear();
        }

        public static void AddListener<T>(MMEventListener<T> listener)
        {
            List<MMEventListenerBase> list;
            if (!subscribers.TryGetValue(typeof(T), out list))
            {
                list = new List<MMEventListenerBase>();
                subscribers[typeof(T)] = list;
            }
            if (!list.Contains(listener))
            {
                list.Add(listener);
            }
        }

        public static void RemoveListener<T>(MMEventListener<T> listener)
        {
            List<MMEventListenerBase> list;
            if (subscribers.TryGetValue(typeof(T), out list))
            {
                list.Remove(listener);
            }
        }

        public static bool HasListener<T>(MMEventListener<T> listener)
        {
            List<MMEventListenerBase> list;
            return subscribers.TryGetValue(typeof(T), out list) && list.Contains(listener);
        }

        public static int ListenerCount<T>()
        {
            List<MMEventListenerBase> list;
            return subscribers.TryGetValue(typeof(T), out list) ? list.Count : 0;
        }

        public static void TriggerEvent<T>(T newEvent)
        {
            List<MMEventListenerBase> list;
            if (!subscribers.TryGetValue(typeof(T), out list))
            {
                return;
            }
            // Listeners here are called in subscription order from a copy, skipping any removed
            // mid-dispatch, whereas MoreMountains' manager walks its live list from last to first.
            MMEventListenerBase[] snapshot = list.ToArray();
            foreach (MMEventListenerBase listener in snapshot)
            {
                if (list.Contains(listener))
                {
                    ((MMEventListener<T>)listener).OnMMEvent(newEvent);
                }
            }
        }
    }

    public static class MMEventRegister
    {
        public static void MMEventStartListening<T>(this MMEventListener<T> caller)
        {
            MMEventManager.AddListener<T>(caller);
        }

        public static void MMEventStopListening<T>(this MMEventListener<T> caller)
        {
            MMEventManager.RemoveListener<T>(caller);
        }
    }

    public struct MMGameEvent
    {
        public string EventName;

        public MMGameEvent(string eventName)
        {
            EventName = eventName;
        }

        public static void Trigger(string eventName)
        {
            MMEventManager.TriggerEvent(new MMGameEvent(eventName));
        }
    }
}
