using System;
using System.Collections.Generic;
using NLog;

namespace RENDANOR.EventMessaging
{
    /// <summary>
    /// Delivers published messages to the handlers whose message type and subscription match,
    /// synchronously on the publisher's thread. Handlers are called outside the lock, and a
    /// handler's exception is logged rather than passed to the publisher.
    /// </summary>
    public sealed class EventAggregator
    {
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();
        private readonly object locker = new object();
        private readonly List<Subscription> subscriptions = new List<Subscription>();

        private class Subscription
        {
            public Func<EventAggregatorMessage, bool> IsOfType;
            public Action<EventAggregatorMessage> Handler;
            public ISubscription Details;
        }

        /// <summary>
        /// Returns the token that Unsubscribe takes.
        /// </summary>
        public object Subscribe<T>(Action<T> handler, ISubscription subscriptionDetails)
        {
            var subscription = new Subscription
            {
                IsOfType = message => message is T,
                Handler = message => handler((T)(object)message),
                Details = subscriptionDetails
            };
            lock (locker)
            {
                subscriptions.Add(subscription);
            }
            return subscription;
        }

        public void Unsubscribe(object token)
        {
            lock (locker)
            {
                subscriptions.Remove(token as Subscription);
            }
        }

        public void Publish(EventAggregatorMessage message)
        {
            Subscription[] current;
            lock (locker)
            {
                current = subscriptions.ToArray();
            }
            foreach (Subscription subscription in current)
            {
                try
                {
                    if (subscription.IsOfType(message) && message.SubscriptionDetailsMatch(subscription.Details))
                    {
                        subscription.Handler(message);
                    }
                }
                catch (Exception e)
                {
                    Logger.Error(e);
                }
            }
        }
    }
}
