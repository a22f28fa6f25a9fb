/*
 * Checks the station panel client against the shared devices and checks how CAN/LIN subscriptions
 * match publications. A panel connects with parallel arrays of address, port, controller, source
 * and name, waits, reads its messages as a JSON array and disconnects; after that its subscriber
 * must be gone. Another test makes one panel request fail and then shows that a recording stream
 * and a later panel still work.
 */
using System.Collections.Generic;
using System.IO;
using MesSyStationPanel;
using Newtonsoft.Json.Linq;
using RENDANOR.EventMessaging.GenericSubscriber;
using Xunit;

namespace MesSyStreaming.TestStandInterface.Tests
{
    [Collection("devices")]
    public class StationPanelTests
    {
        [Fact]
        public void PanelReceivesTheStreamedCanLinMessages()
        {
            CanLinStreamApi.DummyCommand();
            // No panel is connected when the test starts.
            Assert.False(StationPanelClient.ConnectedToServer());
            Assert.True(StationPanelClient.TryToConnect("panel", new[] { "127.0.0.1" }, new[] { Devices.CanLinPort }, new[] { 0 }, new[] { 2 }, new[] { "LIN" }));
            Folder.Wait(1000);
            Assert.True(StationPanelClient.GetMessages(out string messages));
            JArray received = JArray.Parse(messages);
            Assert.InRange(received.Count, 1, 10);
            // Each JSON message carries its publication details and its data bytes, so the first
            // message identifies the subscribed device and source.
            Assert.Equal("127.0.0.1", (string)received[0]["publicationDetails"]["IpAddress"]);
            Assert.Equal(2, (int)received[0]["publicationDetails"]["ControllerSourceToStream"]);
            Assert.Equal(0x6D, (int)received[0]["Data"][3]);
            StationPanelClient.Disconnect();
            Folder.Wait(500);
            Assert.False(PublisherSubscriberManagerSingleton.Instance.GetSubscriber("StationPanelStream", out _));
        }

        [Fact]
        public void AFailingPanelRequestLeavesTheHostRecordingAndServingTheNextPanel()
        {
            using (var folder = new Folder())
            {
                CanLinStreamApi.StartStreaming("host", new MesSyCanLinSubscriptionDetails("127.0.0.1", Devices.CanLinPort, 0, 0, "CAN"), null, new AsciiFileProperties(folder["host.asc"], 1, 0));
                // Nothing listens on this port: the panel's publisher cannot connect.
                Assert.True(StationPanelClient.TryToConnect("panel", new[] { "127.0.0.2" }, new[] { Devices.CanLinPort + 1 }, new[] { 0 }, new[] { 1 }, new[] { "CAN" }));
                Folder.Wait(500);
                StationPanelClient.GetMessages(out _);
                StationPanelClient.Disconnect();
                // The host file length is noted here, so that any growth afterwards proves
                // recording went on.
                long recorded = new FileInfo(folder["host.asc"]).Length;

                Assert.True(StationPanelClient.TryToConnect("panel", new[] { "127.0.0.2" }, new[] { Devices.CanLinPort }, new[] { 0 }, new[] { 1 }, new[] { "CAN" }));
                Folder.Wait(1000);
                Assert.True(StationPanelClient.GetMessages(out string messages));
                Assert.Equal("127.0.0.2", (string)JArray.Parse(messages)[0]["publicationDetails"]["IpAddress"]);
                StationPanelClient.Disconnect();
                // The file growing during the second panel's run shows that the failed request did
                // not stop the host stream.
                Assert.True(new FileInfo(folder["host.asc"]).Length > recorded);
                Assert.True(CommonApi.StopStreaming("host", 0));
            }
        }

        [Fact]
        public void SubscriptionsMatchDeviceControllerAndSource()
        {
            var subscription = new MesSyCanLinSubscriptionDetails("10.0.0.1", 1, 0, 2, "LIN");
            // A match needs the same address, controller and source. The subscription's port of 1
            // is not part of the publication details compared here.
            Assert.True(subscription.SubscriptionMatches(new MesSyCanLinPublicationDetails("10.0.0.1", 0, 2)));
            Assert.False(subscription.SubscriptionMatches(new MesSyCanLinPublicationDetails("10.0.0.2", 0, 2)));
            Assert.False(subscription.SubscriptionMatches(new MesSyCanLinPublicationDetails("10.0.0.1", 1, 2)));
            Assert.False(subscription.SubscriptionMatches(new MesSyCanLinPublicationDetails("10.0.0.1", 0, 3)));
            // A publication that is not CAN/LIN details never matches.
            Assert.False(subscription.SubscriptionMatches(new PublicationString("10.0.0.1")));
            var twoDevices = new MesSyCanLinSubscriptionDetails(new List<SubscribedDevice> { new SubscribedDevice("10.0.0.1", 1, new List<SubscribedSource> { new SubscribedSource(0, 2, "LIN") }), new SubscribedDevice("10.0.0.2", 1, new List<SubscribedSource> { new SubscribedSource(1, 0, "CAN") }) });
            Assert.True(twoDevices.SubscriptionMatches(new MesSyCanLinPublicationDetails("10.0.0.2", 1, 0)));
            // Controller 1, source 0 is subscribed on the other device only.
            Assert.False(twoDevices.SubscriptionMatches(new MesSyCanLinPublicationDetails("10.0.0.1", 1, 0)));
            // The controllers array has one entry while the other arrays have two, so
            // ConfigureTrace throws.
            Assert.Throws<System.Exception>(() => new CanLinStreamApiCore().ConfigureTrace("x", null, new[] { "a", "b" }, new[] { 1, 1 }, new[] { 0 }, new[] { 0, 0 }, new[] { "", "" }, 0, "x", 1, 1));
        }
    }
}
