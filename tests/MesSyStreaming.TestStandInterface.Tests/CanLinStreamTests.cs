using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using MesSyDevice;
using RENDANOR.EventMessaging;
using RENDANOR.EventMessaging.GenericSubscriber;
using Xunit;

namespace MesSyStreaming.TestStandInterface.Tests
{
    [Collection("devices")]
    public class CanLinStreamTests
    {
        /// <summary>
        /// Sources below 2 are named CAN plus their number and the rest get an empty name. For that
        /// reason source 2 appears in the files as Ctrl0Src2.
        /// </summary>
        private static MesSyCanLinSubscriptionDetails Subscription(string ip, params int[] sources) =>
            new MesSyCanLinSubscriptionDetails(new List<SubscribedDevice> { new SubscribedDevice(ip, Devices.CanLinPort, sources.Select(s => new SubscribedSource(0, s, s < 2 ? "CAN" + s : "")).ToList()) });

        /// <summary>
        /// Builds three frames: Status 0x100 and LinFrame 0x10 carry the Low signal, and Speed
        /// 0x200 carries the Word signal. The tests assert Low as the first data byte, 1 for 0x100
        /// and 0xAA for 0x10, and Word as 0x1234 * 0.5.
        /// </summary>
        internal static List<XnetFrame> Frames()
        {
            var signals = new XnetSignalList();
            signals.AddSignal("Low", 0, "", 0, 1, 0, 0, 0, 8, 1, 0, 0, "");
            signals.AddSignal("Word", 0, "", 0, 1, 0, 0, 0, 16, 0.5, 0, 0, "");
            var frames = new XnetFrameList();
            frames.AddFrame(new List<XnetSignal> { signals.GetList()[0] }, "Status", "", 0, null, 0x100, 2, false, 0, 0);
            frames.AddFrame(new List<XnetSignal> { signals.GetList()[1] }, "Speed", "", 0, null, 0x200, 2, false, 0, 0);
            frames.AddFrame(new List<XnetSignal> { signals.GetList()[0] }, "LinFrame", "", 0, null, 0x10, 2, false, 0, 0);
            return frames.GetList();
        }

        [Fact]
        public void StreamsPlainDecodedAndRawTraces()
        {
            using (var folder = new Folder())
            {
                // Three streams run at once on the same device. plain and decoded differ only in
                // the frame list, while raw uses the raw SPI debug format and subscribes CAN0
                // alone.
                CanLinStreamApi.StartStreaming("plain", Subscription("127.0.0.1", 0, 2), null, new AsciiFileProperties(folder["plain.asc"], 1, (int)FileFormat.Ascii));
                CanLinStreamApi.StartStreaming("decoded", Subscription("127.0.0.1", 0, 2), Frames(), new AsciiFileProperties(folder["decoded.asc"], 1, (int)FileFormat.Ascii));
                CanLinStreamApi.StartStreaming("raw", Subscription("127.0.0.1", 0), null, new AsciiFileProperties(folder["raw.asc"], 1, (int)FileFormat.RawSpiDebugStream));
                Folder.Wait();
                // The second name is empty because source 2 was subscribed without a name.
                Assert.Equal(new[] { "CAN0", "", }, CanLinStreamApi.GetCanLinStreamingSourceNames("plain"));
                foreach (string stream in new[] { "plain", "decoded", "raw" })
                {
                    Assert.True(CommonApi.StopStreaming(stream, 0));
                }

                string[] plain = File.ReadAllLines(folder["plain.asc"]);
                Assert.Contains(plain, l => l.Contains("CAN0") && l.Contains("0x100") && l.Contains("Rx   d\t2\t01 02 "));
                Assert.Contains(plain, l => l.Contains("0x200") && l.Contains("Tx   d\t2\t34 12 "));
                // Source 2 has no name, so its line is labelled Ctrl0Src2 instead.
                Assert.Contains(plain, l => l.Contains("Ctrl0Src2") && l.EndsWith("Rx   d\t6\t02 55 10 AA BB 99 "));

                string decoded = File.ReadAllText(folder["decoded.asc"]);
                Assert.Contains("| Speed | CAN0            | 0x200 | Tx", decoded);
                Assert.Contains("Word: " + (0x1234 * 0.5), decoded);
                Assert.Contains("Low: 1", decoded);
                Assert.Contains("Ctrl0Src2      \tRx   d\t6\t02 55 10 AA BB 99 ", decoded);

                string raw = File.ReadAllLines(folder["raw.asc"])[0];
                // A raw line is a numeric time stamp, a tab, and then packet bytes in hex; only
                // the leading bytes are matched.
                Assert.Matches(@"^[0-9.,E-]+\t00 33 00 6D 00 00 00 00 22 00 00 42 00 00 01 00 01 02 ", raw);
            }
        }

        [Fact]
        public void PublisherSkipsOtherPacketsFinishesSplitPacketsAndConnectsAgain()
        {
            var aggregator = new EventAggregator();
            var received = new List<MesSyCanLinMessage>();
            // The handler can run on the publisher's thread, so additions to received are locked.
            aggregator.Subscribe<MesSyCanLinMessage>(m => { lock (received) received.Add(m); }, new MesSyCanLinSubscriptionDetails("127.0.0.1", 0, 0, 2, ""));
            // A packet without records: its body is the 8-byte time stamp.
            byte[] packet = new CanLinDevice().Packet(2, 1000);
            // A 31-byte packet that the publisher must pass over without delivering it; only the
            // split packet may reach the subscriber.
            byte[] other = new byte[11 + 20];
            other[1] = 29;
            other[3] = (byte)'s';
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            // The listener was started on port 0, so the publisher is pointed at whatever free
            // port it received.
            var publisher = new MesSyCanLinPublisherAutom(aggregator, "127.0.0.1", ((IPEndPoint)listener.LocalEndpoint).Port);
            // Connecting twice shows that the publisher can connect again after Disconnect.
            for (int connection = 0; connection < 2; connection++)
            {
                publisher.Connect();
                using (TcpClient client = listener.AcceptTcpClient())
                {
                    client.GetStream().Write(other, 0, other.Length);
                    // The last 4 bytes of the packet arrive a few ticks later.
                    client.GetStream().Write(packet, 0, packet.Length - 4);
                    // The pause makes the first part arrive alone, so the publisher has to hold it
                    // until the last 4 bytes complete the packet.
                    Folder.Wait(300);
                    client.GetStream().Write(packet, packet.Length - 4, 4);
                    Folder.Wait(300);
                    publisher.Disconnect();
                }
            }
            listener.Stop();
            // Exactly one message per connection, each equal byte for byte to the whole packet,
            // shows that the foreign packet was skipped and the split one reassembled.
            Assert.Equal(2, received.Count);
            Assert.All(received, m => Assert.Equal(packet, m.Data));
        }

        [Fact]
        public void RotatesAtTheSizeGivenInMegabytes()
        {
            using (var folder = new Folder())
            {
                CanLinStreamApi.StartStreaming("big", Subscription("127.0.0.2", 1), null, new AsciiFileProperties(folder["big.asc"], 1, (int)FileFormat.Ascii));
                Folder.Wait(2500);
                CommonApi.StopStreaming("big", 0);

                // Files sorts by name length first, so the unsuffixed base file comes first and
                // must be between 1 and 2 MB.
                string[] files = folder.Files("big*.asc");
                Assert.InRange(files.Length, 2, 10);
                Assert.InRange(new FileInfo(files[0]).Length, 1024 * 1024, 2 * 1024 * 1024);
            }
        }

        [Fact]
        public void TraceWritesTheLastSecondsOnDemand()
        {
            using (var folder = new Folder())
            {
                string[] ips = { "127.0.0.2", "127.0.0.1" };
                int[] ports = { Devices.CanLinPort, Devices.CanLinPort }, controllers = { 0, 0 }, sources = { 3, 2 };
                string[] names = { "LIN3", "LIN2" };
                // The last argument sets how many seconds the trace keeps.
                CanLinStreamApi.ConfigureTrace("trace", null, new MesSyCanLinSubscriptionDetails("127.0.0.1", Devices.CanLinPort, 0, 0, "CAN"), new AsciiFileProperties(folder["trace.asc"], 1, 0), 1);
                // The core overload takes parallel arrays with one entry per source, followed by
                // the file settings.
                new CanLinStreamApiCore().ConfigureTrace("trace2", null, ips, ports, controllers, sources, names, 0, folder["trace2.asc"], 1000000, 60);
                // The parallel arrays are sorted by IP address, in place.
                Assert.Equal(new[] { "LIN2", "LIN3" }, names);
                Assert.Equal(new[] { 2, 3 }, sources);
                Folder.Wait(1500);
                CommonApi.WriteTraceToFile("trace", 0);
                CommonApi.WriteTraceToFile("trace2", 0);
                CommonApi.StopStreaming("trace", 0);
                CommonApi.StopStreaming("trace2", 0);

                string[] lines = File.ReadAllLines(folder["trace.asc"]);
                // 20 packets a second with two frames each: about one second's worth is kept.
                Assert.InRange(lines.Length, 30, 46);
                string trace2 = File.ReadAllText(folder["trace2.asc"]);
                Assert.Contains("LIN2", trace2);
                Assert.Contains("LIN3           \tTx   d\t5\t03 55 11 CC 33 ", trace2);
            }
        }

        [Fact]
        public void CommonApiReportsStreamsAndStopsPublishersWithTheLastStream()
        {
            using (var folder = new Folder())
            {
                CanLinStreamApi.StartStreaming("a", Subscription("127.0.0.1", 0), null, new AsciiFileProperties(folder["a.asc"], 1, 0));
                CanLinStreamApi.StartStreaming("b", Subscription("127.0.0.1", 2), null, new AsciiFileProperties(folder["b.asc"], 1, 0));
                Folder.Wait(500);
                Assert.Equal(StreamType.CanLin, CommonApi.GetStreamType("a"));
                long ticks = CommonApi.GetPublisherTicks("a");
                Assert.True(ticks > 0);
                Assert.Contains("MesSyStreaming: ", CommonApi.GetStreamingVersion());
                Assert.Contains("RENDANOR.EventMessaging: ", CommonApi.GetStreamingVersion());
                Assert.Contains("RENDANOR.TDMS: ", CommonApi.GetStreamingVersion());

                Assert.True(CommonApi.StopStreaming("a", 0));
                // Stopping a stream that is already stopped returns false.
                Assert.False(CommonApi.StopStreaming("a", 0));
                Folder.Wait(300);
                Assert.True(CommonApi.GetPublisherTicks("b") > ticks);
                CommonApi.StopStreaming("b", 0);
                // The publisher, keyed by IP and stream type, is removed when its last stream
                // stops, and after that b's file no longer grows.
                Assert.False(PublisherSubscriberManagerSingleton.Instance.PublisherExists("127.0.0.1_CanLin"));
                long length = new FileInfo(folder["b.asc"]).Length;
                Folder.Wait(300);
                Assert.Equal(length, new FileInfo(folder["b.asc"]).Length);
            }
        }
    }
}
