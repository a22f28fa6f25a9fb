/*
 * Drives ExtAppSubscriberServer and ExtAppSubscriberClient over a named pipe. A background thread
 * keeps calling the server's ProvideMessages, which forwards ValueMessages published on the
 * aggregator when their publication matches the client's SourceSubscription, and the client pulls
 * them as a JSON array. The test also counts connect and disconnect events over three sessions: a
 * raw client that closes without sending a configuration, a session subscribed to source A, and a
 * reconnect subscribed to source B.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using Newtonsoft.Json.Linq;
using RENDANOR.EventMessaging.GenericSubscriber;
using Xunit;

namespace RENDANOR.EventMessaging.Tests
{
    public class ValueMessage : EventAggregatorMessage
    {
        public int Value { get; set; }
    }

    public class ValuePublication : IPublicationDetails
    {
        public string Source { get; set; }
    }

    public class SourceSubscription : ISubscription
    {
        public string Source { get; set; }

        /// <summary>
        /// Any publication that is not a ValuePublication yields null here, which equals Source
        /// only when Source is null as well.
        /// </summary>
        public bool SubscriptionMatches(IPublicationDetails publicationDetails) => (publicationDetails as ValuePublication)?.Source == Source;
    }

    public class PipeTests
    {
        [Fact]
        public void ClientReceivesWhatWasPublishedWhileConnected()
        {
            var aggregator = new EventAggregator();
            string pipeName = "em.test." + Guid.NewGuid().ToString("N");
            var server = new ExtAppSubscriberServer(aggregator, pipeName);
            int connects = 0, disconnects = 0;
            server.ConnectedEvent += (sender, e) => connects++;
            server.DisconnectedEvent += (sender, e) => disconnects++;
            bool running = true;
            Exception failure = null;
            // The server only acts when ProvideMessages is called, so this loop polls every 20 ms;
            // exceptions are kept for the final assertion instead of being lost on the thread.
            var poller = new Thread(() => { while (running) { try { server.ProvideMessages<ValueMessage, SourceSubscription>(); } catch (Exception e) { failure = e; } Thread.Sleep(20); } }) { IsBackground = true };
            poller.Start();
            try
            {
                // A client that closes before it has sent a configuration.
                var early = new RENDANOR.PipeMessaging.Client.PipeMessagingClient(pipeName);
                Assert.True(early.TryToConnect());
                early.WriteMessage(new RENDANOR.PipeMessaging.PipeMessage("CloseConnection", null));
                Assert.Equal("ACK", early.ReadMessage().MessageText);
                early.Disconnect();
                // Gives the poller time to handle the close before the real client connects.
                Thread.Sleep(200);

                var client = new ExtAppSubscriberClient(pipeName);
                Assert.False(client.ConnectedToServer());
                Assert.True(client.TryToConnect("panel", new SourceSubscription { Source = "A" }));
                Assert.True(client.ConnectedToServer());
                aggregator.Publish(new ValueMessage { Value = 1, publicationDetails = new ValuePublication { Source = "A" } });
                aggregator.Publish(new ValueMessage { Value = 2, publicationDetails = new ValuePublication { Source = "B" } });
                aggregator.Publish(new ValueMessage { Value = 3, publicationDetails = new ValuePublication { Source = "A" } });

                // Value 2 comes from source B and is filtered out, so the first pull yields 1 and
                // 3, and the second pull, with nothing new, yields an empty array.
                Assert.True(client.GetMessages<ValueMessage, ValuePublication>(out string messages));
                JArray received = JArray.Parse(messages);
                Assert.Equal(new[] { 1, 3 }, new[] { (int)received[0]["Value"], (int)received[1]["Value"] });
                Assert.Equal("A", (string)received[1]["publicationDetails"]["Source"]);
                Assert.True(client.GetMessages<ValueMessage, ValuePublication>(out messages));
                Assert.Equal("[]", messages);

                client.Disconnect();
                Assert.False(client.ConnectedToServer());
                // The server re-arms its pipe on its next poll: the client tries again until then.
                bool reconnected = false;
                // Up to 50 tries, 20 ms apart, which is about one second.
                for (int attempt = 0; attempt < 50 && !reconnected; attempt++, Thread.Sleep(20))
                {
                    reconnected = client.TryToConnect("panel", new SourceSubscription { Source = "B" });
                }
                Assert.True(reconnected);
                aggregator.Publish(new ValueMessage { Value = 4, publicationDetails = new ValuePublication { Source = "B" } });
                Assert.True(client.GetMessages<ValueMessage, ValuePublication>(out messages));
                Assert.Equal(4, (int)JArray.Parse(messages)[0]["Value"]);
                client.Disconnect();
                Thread.Sleep(200);
                // The early client adds a disconnect but no connect, because it never sent a
                // configuration; each of the two configured sessions adds one of each, giving 2
                // and 3.
                Assert.Equal(2, connects);
                Assert.Equal(3, disconnects);
                Assert.Null(failure);
            }
            finally
            {
                running = false;
            }
        }
    }
}
