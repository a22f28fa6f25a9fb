/*
 * Keeps at most one aggregator subscription for each message type. It stores the aggregator
 * together with its token, so the same aggregator can remove the subscription later. Both methods
 * take one lock, so a resubscribe cannot interleave with another caller.
 */
using System;
using System.Collections.Generic;

namespace RENDANOR.EventMessaging.GenericSubscriber
{
    /// <summary>
    /// Holds the aggregator subscriptions of one subscriber, one per message type.
    /// </summary>
    public class BasicSubscriber
    {
        private readonly Dictionary<Type, KeyValuePair<EventAggregator, object>> tokens = new Dictionary<Type, KeyValuePair<EventAggregator, object>>();
        private readonly object locker = new object();

        public void SubscribeMessages<T>(EventAggregator eventAggregator, Action<T> handler, ISubscription subscriptionDetails)
        {
            lock (locker)
            {
                // Removing any earlier subscription for T first keeps the aggregator from calling
                // two handlers for the same type.
                UnsubscribeMessages<T>();
                tokens[typeof(T)] = new KeyValuePair<EventAggregator, object>(eventAggregator, eventAggregator.Subscribe(handler, subscriptionDetails));
            }
        }

        public void UnsubscribeMessages<T>()
        {
            lock (locker)
            {
                // If no token is stored for T, nothing happens.
                if (tokens.TryGetValue(typeof(T), out KeyValuePair<EventAggregator, object> token))
                {
                    token.Key.Unsubscribe(token.Value);
                    tokens.Remove(typeof(T));
                }
            }
        }
    }
}
