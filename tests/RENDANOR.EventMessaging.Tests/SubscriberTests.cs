/*
 * Exercises subscribers built on EventAggregator. EventMemory keeps a bounded number of the newest
 * matching messages and hands them out once. EventTracer buffers a time window and writes it to
 * ASCII trace files on demand, and the aggregator itself dispatches by message type and
 * subscription. The last test checks the matching rules of SubscriptionList,
 * AnalogChannelSubscription and SubscriptionAggregat.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using RENDANOR.EventMessaging.GenericSubscriber;
using Xunit;
using static RENDANOR.EventMessaging.Tests.Messages;

namespace RENDANOR.EventMessaging.Tests
{
    public class SubscriberTests
    {
        /// <summary>
        /// Matches publications whose string is exactly "CAN 1"; the comparison is case-sensitive.
        /// </summary>
        private static readonly SubscriptionList Can1 = new SubscriptionList(new List<string> { "CAN 1" });

        [Fact]
        public void EventMemoryHandsOutTheLatestMessagesOnce()
        {
            var aggregator = new EventAggregator();
            var memory = new EventMemory(aggregator, 2);
            memory.Subscribe<GenericCanMessage>(Can1);
            memory.Subscribe<EventAggregatorMessage>(Can1);
            // With nothing stored, the memory returns null rather than an empty list.
            Assert.Null(memory.GetMessagesAndClearMemory<GenericCanMessage>());
            for (uint id = 1; id <= 3; id++)
            {
                aggregator.Publish(Can("CAN 1", id));
            }
            aggregator.Publish(Can("CAN 2", 9));
            // Ids 1 to 3 match, but the capacity of 2 keeps only 2 and 3, and the CAN 2 message
            // never matches. Reading clears the memory, hence null on the next call.
            Assert.Equal(new uint[] { 2, 3 }, memory.GetMessagesAndClearMemory<GenericCanMessage>().Select(m => m.Id));
            Assert.Null(memory.GetMessagesAndClearMemory<GenericCanMessage>());
            memory.Unsubscribe<EventAggregatorMessage>();
            aggregator.Publish(Can("CAN 1", 4));
            // Id 4 is expected to be missing once the base-type subscription is gone, even though
            // the GenericCanMessage subscription is still in place.
            Assert.Null(memory.GetMessagesAndClearMemory<GenericCanMessage>());
        }

        [Fact]
        public void EventTracerWritesTheLastSecondsOnDemand()
        {
            using (var folder = new TempFolder())
            {
                var aggregator = new EventAggregator();
                // The trace window is one second.
                var tracer = new EventTracer(aggregator, Can1, 1, new AsciiFileTypeStrategy(null, Can1, folder.File("trace.asc"), 1000000));
                tracer.Subscribe<EventAggregatorMessage>(Can1);
                aggregator.Publish(Can("CAN 1", 1));
                // Sleeping 1.5 s pushes id 1 out of the one-second window before ids 2 and 3
                // arrive.
                Thread.Sleep(1500);
                aggregator.Publish(Can("CAN 1", 2));
                aggregator.Publish(Can("CAN 1", 3));
                tracer.WriteTraceToFile<EventAggregatorMessage>();
                // The second write does not overwrite the first: it goes to trace(1).asc. That
                // file also holds two lines, so writing leaves the buffer intact.
                tracer.WriteTraceToFile<EventAggregatorMessage>();
                tracer.Unsubscribe<EventAggregatorMessage>();

                string[] lines = File.ReadAllLines(folder.File("trace.asc"));
                // The third tab-separated field holds the id in hex.
                Assert.Equal(new[] { "0x2", "0x3" }, lines.Select(l => l.Split('\t')[2].Trim()));
                Assert.Equal(2, File.ReadAllLines(folder.File("trace(1).asc")).Length);
            }
        }

        [Fact]
        public void AggregatorDeliversByTypeAndSubscriptionAndSurvivesThrowingHandlers()
        {
            var aggregator = new EventAggregator();
            var received = new List<string>();
            // This handler always throws; the later subscribers are still expected to run.
            aggregator.Subscribe<GenericLinMessage>(m => throw new InvalidOperationException(), new SubscriptionList(new List<string> { "LIN 1" }));
            object token = aggregator.Subscribe<EventAggregatorMessage>(m => received.Add(((PublicationString)m.publicationDetails).publicationString), new SubscriptionList(new List<string> { "CAN 1", "LIN 1" }));
            aggregator.Subscribe<GenericCanMessage>(m => received.Add("can " + m.Id), Can1);
            aggregator.Publish(Lin("LIN 1", 1));
            aggregator.Publish(Can("CAN 1", 5));
            aggregator.Publish(Can("CAN 3", 6));
            aggregator.Unsubscribe(token);
            aggregator.Publish(Can("CAN 1", 7));
            // LIN 1 reaches only the throwing handler and the base-type handler. CAN 1 id 5
            // reaches both remaining handlers, and CAN 3 matches nothing. After the token is
            // unsubscribed, id 7 reaches only the GenericCanMessage handler.
            Assert.Equal(new[] { "LIN 1", "CAN 1", "can 5", "can 7" }, received);
        }

        [Fact]
        public void SubscriptionsMatchTheirPublications()
        {
            Assert.True(Can1.SubscriptionMatches(new PublicationString("CAN 1")));
            Assert.False(Can1.SubscriptionMatches(new PublicationString("can 1")));
            // A SubscriptionList does not match analog device details, even when their address
            // text is "CAN 1".
            Assert.False(Can1.SubscriptionMatches(new AnalogDevicePublicationDetails("CAN 1", 1, 1, 1)));

            var analog = new AnalogChannelSubscription(new List<SubscribedAnalogChannel> { new SubscribedAnalogChannel("10.0.0.1", 1, 3, null), new SubscribedAnalogChannel("10.0.0.2", 1, 4, null) });
            // Device-level details match on the address alone here, even though their second
            // argument, 99, differs from the subscribed 1.
            Assert.True(analog.SubscriptionMatches(new AnalogDevicePublicationDetails("10.0.0.1", 99, 1, 129)));
            Assert.False(analog.SubscriptionMatches(new AnalogDevicePublicationDetails("10.0.0.3", 1, 1, 129)));
            Assert.True(analog.SubscriptionMatches(new AnalogChannelPublicationDetails("10.0.0.1", 1, 3)));
            Assert.True(analog.SubscriptionMatches(new AnalogChannelPublicationDetails("10.0.0.2", 1, 4)));
            // Channel 4 is subscribed on the other device only.
            Assert.False(analog.SubscriptionMatches(new AnalogChannelPublicationDetails("10.0.0.1", 1, 4)));
            Assert.False(analog.SubscriptionMatches(new PublicationString("10.0.0.1")));

            // The aggregate matches when any member does; an empty one matches nothing.
            var both = new SubscriptionAggregat();
            both.Add(Can1);
            both.Add(analog);
            Assert.True(both.SubscriptionMatches(new PublicationString("CAN 1")));
            Assert.True(both.SubscriptionMatches(new AnalogDevicePublicationDetails("10.0.0.1", 1, 1, 129)));
            Assert.False(both.SubscriptionMatches(new PublicationString("CAN 2")));
            Assert.False(new SubscriptionAggregat().SubscriptionMatches(new PublicationString("CAN 1")));
        }
    }
}
