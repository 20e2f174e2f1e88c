using System;
using System.Collections.Generic;

namespace BusLink2.Logic
{
    public class SubscriptionManager
    {
        private static SubscriptionManager instance;
        public static SubscriptionManager Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new SubscriptionManager();
                }
                return instance;
            }
        }

        private Dictionary<EventType, List<Action<object>>> callbacks = new Dictionary<EventType, List<Action<object>>>();

        private SubscriptionManager()
        {
        }

        public void Subscribe(EventType eventType, Action<object> onEvent)
        {
            // Every access to the dictionary locks on the dictionary itself.
            lock (callbacks)
            {
                if (!callbacks.ContainsKey(eventType))
                {
                    callbacks[eventType] = new List<Action<object>>();
                }
                // Subscribing the same delegate twice makes it run twice per publish.
                callbacks[eventType].Add(onEvent);
            }
        }

        public void Unsubscribe(EventType eventType, Action<object> onEvent)
        {
            lock (callbacks)
            {
                if (callbacks.ContainsKey(eventType))
                {
                    // List.Remove drops only the first matching entry; an unknown delegate is
                    // ignored, and empty lists stay in the dictionary.
                    callbacks[eventType].Remove(onEvent);
                }
            }
        }

        public void Publish(EventType eventType, object value)
        {
            // The subscribers are copied under the lock and called outside it, so a callback may
            // subscribe or unsubscribe, and the UI thread is never waited on while the lock is held.
            Action<object>[] subscribers = new Action<object>[0];
            lock (callbacks)
            {
                if (callbacks.ContainsKey(eventType))
                {
                    subscribers = callbacks[eventType].ToArray();
                }
            }
            // Dispatcher.Invoke is synchronous, so callbacks run one at a time on the UI thread in
            // subscription order, and Publish returns only after all finish.
            foreach (var callback in subscribers)
            {
                //used for calling functions in main UI thread.
                System.Windows.Application.Current.Dispatcher.Invoke(callback, value);
            }
        }
    }
}
