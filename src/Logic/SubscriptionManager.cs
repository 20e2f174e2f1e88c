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
            if (!callbacks.ContainsKey(eventType))
            {
                callbacks[eventType] = new List<Action<object>>();
            }
            callbacks[eventType].Add(onEvent);
        }

        public void Unsubscribe(EventType eventType, Action<object> onEvent)
        {
            if (callbacks.ContainsKey(eventType))
            {
                callbacks[eventType].Remove(onEvent);
            }
        }

        public void Publish(EventType eventType, object obj)
        {
            if (callbacks.ContainsKey(eventType))
            {
                foreach (var callback in callbacks[eventType])
                {
                    //used for calling functions in main UI thread.
                    System.Windows.Application.Current.Dispatcher.Invoke(callback, obj);
                }
            }
        }
    }
}
