using System;
using System.Collections.Generic;
using System.Linq;

namespace RENDANOR.EventMessaging.GenericSubscriber
{
    /// <summary>
    /// Keeps the latest subscribed messages, at most memoryDepth of them (the oldest go first),
    /// until they are fetched. It holds one subscription at a time, so a message that is of
    /// both the old and the new type is kept once.
    /// </summary>
    public class EventMemory : IGenericSubscriber
    {
        private readonly EventAggregator eventAggregator;
        private readonly int memoryDepth;
        private readonly BasicSubscriber subscriber = new BasicSubscriber();
        private readonly Queue<EventAggregatorMessage> memory = new Queue<EventAggregatorMessage>();
        private readonly object locker = new object();
        private Action unsubscribe;

        public ISubscription SubscriptionDetails { get; private set; }

        public EventMemory(EventAggregator eventAggregator, int memoryDepth)
        {
            this.eventAggregator = eventAggregator;
            this.memoryDepth = memoryDepth;
        }

        public void Subscribe<T>(ISubscription SubscriptionDetails)
        {
            unsubscribe?.Invoke();
            this.SubscriptionDetails = SubscriptionDetails;
            subscriber.SubscribeMessages<T>(eventAggregator, ReceiveMessage, SubscriptionDetails);
            unsubscribe = subscriber.UnsubscribeMessages<T>;
        }

        public void Unsubscribe<T>()
        {
            unsubscribe?.Invoke();
            unsubscribe = null;
        }

        private void ReceiveMessage<T>(T Message)
        {
            lock (locker)
            {
                memory.Enqueue(Message as EventAggregatorMessage);
                while (memory.Count > memoryDepth)
                {
                    memory.Dequeue();
                }
            }
        }

        /// <summary>
        /// Hands out every buffered message of type T once; null when none is buffered.
        /// </summary>
        public List<T> GetMessagesAndClearMemory<T>()
        {
            lock (locker)
            {
                List<T> messages = memory.OfType<T>().ToList();
                memory.Clear();
                return messages.Count > 0 ? messages : null;
            }
        }
    }
}
