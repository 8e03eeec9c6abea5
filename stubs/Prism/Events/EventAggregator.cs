// Stand-in for Prism.Events: an event aggregator with publish/subscribe events.
using System;
using System.Collections.Generic;

namespace Prism.Events
{
    public interface IEventAggregator
    {
        TEventType GetEvent<TEventType>() where TEventType : EventBase, new();
    }

    /// <summary>Keeps one event instance per event type.</summary>
    public class EventAggregator : IEventAggregator
    {
        private readonly Dictionary<Type, EventBase> _events = new Dictionary<Type, EventBase>();

        public TEventType GetEvent<TEventType>() where TEventType : EventBase, new()
        {
            lock (_events)
            {
                if (!_events.TryGetValue(typeof(TEventType), out var e))
                {
                    _events[typeof(TEventType)] = e = new TEventType();
                }

                return (TEventType)e;
            }
        }
    }

    public abstract class EventBase
    {
    }

    /// <summary>
    /// Delivers each payload on the publisher's thread to the subscribers present when Publish
    /// starts, so a handler may unsubscribe (itself or others) while being called.
    /// Subscribers are held strongly until they unsubscribe.
    /// </summary>
    public class PubSubEvent<TPayload> : EventBase
    {
        private readonly List<Action<TPayload>> _subscribers = new List<Action<TPayload>>();

        public void Subscribe(Action<TPayload> action)
        {
            lock (_subscribers)
            {
                _subscribers.Add(action);
            }
        }

        /// <summary>Removes a subscription made with an equal delegate (same target and method).</summary>
        public void Unsubscribe(Action<TPayload> subscriber)
        {
            lock (_subscribers)
            {
                _subscribers.Remove(subscriber);
            }
        }

        public void Publish(TPayload payload)
        {
            Action<TPayload>[] current;
            lock (_subscribers)
            {
                current = _subscribers.ToArray();
            }

            foreach (var subscriber in current)
            {
                subscriber(payload);
            }
        }
    }
}
