/*
 * Buffers received messages with their arrival time and drops those older than the tracing time.
 * Expired messages are dropped whenever a message arrives and whenever a trace is written. On
 * request, the buffered messages of one type go to a file through the strategy's NewFile,
 * WriteToFile and CloseFile calls, in that order. Subscriptions go through a BasicSubscriber that
 * holds one subscription per message type, so subscribing to several types fills one shared trace.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace RENDANOR.EventMessaging.GenericSubscriber
{
    /// <summary>
    /// Keeps the messages of the last TracingTimeInSeconds and writes them to a new file on
    /// demand, through the given file strategy.
    /// </summary>
    public class EventTracer : IGenericSubscriber
    {
        private readonly EventAggregator eventAggregator;
        private readonly TimeSpan tracingTime;
        private readonly IFileTypeStrategy fileTypeStrategy;
        private readonly BasicSubscriber subscriber = new BasicSubscriber();
        private readonly Queue<KeyValuePair<DateTime, EventAggregatorMessage>> trace = new Queue<KeyValuePair<DateTime, EventAggregatorMessage>>();
        private readonly object locker = new object();

        public ISubscription SubscriptionDetails { get; private set; }

        /// <summary>
        /// The constructor only stores the details; nothing is traced until Subscribe&lt;T&gt; is
        /// called.
        /// </summary>
        public EventTracer(EventAggregator eventAggregator, ISubscription SubscriptionDetails, int TracingTimeInSeconds, IFileTypeStrategy fileTypeStrategy)
        {
            this.eventAggregator = eventAggregator;
            this.SubscriptionDetails = SubscriptionDetails;
            this.tracingTime = TimeSpan.FromSeconds(TracingTimeInSeconds);
            this.fileTypeStrategy = fileTypeStrategy;
        }

        public void Subscribe<T>(ISubscription SubscriptionDetails)
        {
            this.SubscriptionDetails = SubscriptionDetails;
            subscriber.SubscribeMessages<T>(eventAggregator, ReceiveMessage, SubscriptionDetails);
        }

        public void Unsubscribe<T>()
        {
            subscriber.UnsubscribeMessages<T>();
        }

        private void ReceiveMessage<T>(T Message)
        {
            lock (locker)
            {
                trace.Enqueue(new KeyValuePair<DateTime, EventAggregatorMessage>(DateTime.Now, Message as EventAggregatorMessage));
                DropExpiredMessages();
            }
        }

        private void DropExpiredMessages()
        {
            // The queue is in arrival order, so expiry stops at the first message still inside the
            // window. For example, with 10 s, a message stamped 12 s ago is dropped, while one
            // stamped 8 s ago stays, and so does everything queued behind it.
            while (trace.Count > 0 && DateTime.Now - trace.Peek().Key > tracingTime)
            {
                trace.Dequeue();
            }
        }

        /// <summary>
        /// Writes the traced messages of type T to a new file; the trace itself is kept.
        /// </summary>
        public void WriteTraceToFile<T>()
        {
            List<EventAggregatorMessage> messages;
            lock (locker)
            {
                DropExpiredMessages();
                // The matching messages are copied under the lock, so the file is written outside
                // it while new messages keep arriving.
                messages = trace.Select(entry => entry.Value).Where(message => message is T).ToList();
            }
            fileTypeStrategy.NewFile();
            foreach (EventAggregatorMessage message in messages)
            {
                fileTypeStrategy.WriteToFile(message);
            }
            fileTypeStrategy.CloseFile();
        }
    }
}
