using System;
using System.Collections.Generic;
using System.Linq;
using RENDANOR.EventMessaging.GenericSubscriber;
using RENDANOR.TDMS.Writer;
using RENDANOR.Tests;
using Xunit;

namespace MesSyStreaming.TestStandInterface.Tests
{
    [Collection("devices")]
    public class AnalogStreamTests
    {
        /// <summary>
        /// Subscribes Dev1 channels 0 and 5 and Dev2 channel 0; callers that take only the first
        /// element get Dev1 A0 alone.
        /// </summary>
        private static List<SubscribedAnalogChannel> Channels()
        {
            var subscriptions = new SubscriptionList();
            subscriptions.AddSubscription("127.0.0.1", Devices.AnalogPort, 0, "Dev1", "A0");
            subscriptions.AddSubscription("127.0.0.1", Devices.AnalogPort, 5, "Dev1", "A5");
            subscriptions.AddSubscription("127.0.0.2", Devices.AnalogPort, 0, "Dev2", "A0");
            return subscriptions.GetSubscriptions();
        }

        /// <summary>
        /// Each group string has the form "Group:ch1,ch2". A channel whose name starts with '#'
        /// becomes a DateTime channel and every other one a Double, so
        /// "CanGroup:#TimingChannel#,Speed" yields one time channel and one value channel.
        /// </summary>
        private static TdmsFileLvFacade Description(string path, params string[] groups)
        {
            var facade = new TdmsFileLvFacade();
            facade.AddFileProperties(path, "tdms", "N", "D", "T", "A", 10);
            // Empty group and channel names put the property on the file root, which the reader
            // addresses as "/".
            facade.AddProperty("", "", "Station", "S1");
            foreach (string group in groups)
            {
                var channels = new TdmsChannelList();
                foreach (string channel in group.Split(':')[1].Split(','))
                {
                    channels.AddTdmsChannel(channel, "", "", channel.StartsWith("#") ? (int)TdmsSupportedDataTypes.DateTime : (int)TdmsSupportedDataTypes.Double);
                }
                facade.AddChannelGroup(group.Split(':')[0], "", channels.GetTdmsChannels());
            }
            return facade;
        }

        [Fact]
        public void StreamsSubscribedChannelsOfTwoDevicesIntoTheirGroups()
        {
            using (var folder = new Folder())
            {
                TdmsFileLvFacade description = Description(folder["analog.tdms"], "Dev1:A0,A5", "Dev2:A0");
                // Scaling with 2 and 1 turns the device's raw -7 into -7 * 2 + 1 = -13, the value
                // asserted for A5 below.
                description.AddScaling("Dev1", "A5", 2, 1);
                AnalogStreamApi.StartFileStreaming("analog", Channels(), description);
                Folder.Wait(1000);
                Assert.Equal(StreamType.Analog, CommonApi.GetStreamType("analog"));
                CommonApi.StopStreaming("analog", 0);

                var file = new TdmsReader(folder["analog.tdms"]);
                Assert.Equal("S1", file.Property("/", "Station"));
                // The wide range allows for timing jitter in a run of about one second.
                Assert.InRange(file.Values("Dev1", "A0").Count, 300, 1500);
                Assert.All(file.Values("Dev1", "A0"), v => Assert.Equal(100.0, v));
                Assert.All(file.Values("Dev1", "A5"), v => Assert.Equal(-13.0, v));
                // Both Dev1 channels come from the same device, so their sample counts must match.
                Assert.Equal(file.Values("Dev1", "A0").Count, file.Values("Dev1", "A5").Count);
                Assert.All(file.Values("Dev2", "A0"), v => Assert.Equal(200.0, v));
                Assert.NotEmpty(file.Values("Dev2", "A0"));
            }
        }

        [Fact]
        public void StreamsAnalogChannelsAndMappedCanAndLinSignalsIntoOneFile()
        {
            using (var folder = new Folder())
            {
                var mapping = new TdmsMapping();
                var speed = new FrameDestination("CanGroup", 0x200);
                speed.AddSignalDestination("Word", "Speed");
                var lin = new FrameDestination("LinGroup", 0x10);
                lin.AddSignalDestination("Low", "LinLow");
                // The device sends 0x100 and 0x200 in one packet; they go to different groups.
                var status = new FrameDestination("StatusGroup", 0x100);
                status.AddSignalDestination("Low", "StatusLow");
                mapping.AddFrameDestination(speed);
                mapping.AddFrameDestination(lin);
                mapping.AddFrameDestination(status);
                // One device subscription carries two sources, controller 0 source 0 named CAN and
                // controller 0 source 2 named LIN. GetCanLinStreamingSourceNames later reports
                // them in this order.
                var canSubscription = new MesSyCanLinSubscriptionDetails(new List<SubscribedDevice> { new SubscribedDevice("127.0.0.1", Devices.CanLinPort, new List<SubscribedSource> { new SubscribedSource(0, 0, "CAN"), new SubscribedSource(0, 2, "LIN") }) });
                var created = new DateTime(2025, 1, 2, 3, 4, 5, DateTimeKind.Utc);
                // Only Dev1 A0 is subscribed on the analog side. The time stamps of the CAN and
                // LIN groups are counted from created.
                AnalogStreamApi.StartFileStreamingWithCan("mixed", Description(folder["mixed.tdms"], "Dev1:A0", "CanGroup:#TimingChannel#,Speed", "LinGroup:#TimingChannel#,LinLow", "StatusGroup:#TimingChannel#,StatusLow"),
                    canSubscription, Channels().Take(1).ToList(), CanLinStreamTests.Frames(), mapping, created);
                Folder.Wait(1000);
                Assert.Equal(StreamType.Mixed, CommonApi.GetStreamType("mixed"));
                Assert.Equal(new[] { "CAN", "LIN" }, CanLinStreamApi.GetCanLinStreamingSourceNames("mixed"));
                Assert.True(CommonApi.GetPublisherTicks("mixed") > 0);
                CommonApi.StopStreaming("mixed", 0);

                var file = new TdmsReader(folder["mixed.tdms"]);
                Assert.All(file.Values("Dev1", "A0"), v => Assert.Equal(100.0, v));
                Assert.InRange(file.Values("CanGroup", "Speed").Count, 5, 30);
                // Speed is the 16-bit Word signal: the device sends bytes 34 12 for frame 0x200,
                // which are read as 0x1234 and scaled by 0.5.
                Assert.All(file.Values("CanGroup", "Speed"), v => Assert.Equal(0x1234 * 0.5, v));
                Assert.Equal(file.Values("CanGroup", "Speed").Count, file.Values("CanGroup", "#TimingChannel#").Count);
                Assert.Equal(file.Values("CanGroup", "Speed").Count, file.Values("StatusGroup", "StatusLow").Count);
                Assert.All(file.Values("StatusGroup", "StatusLow"), v => Assert.Equal(1.0, v));
                Assert.All(file.Values("LinGroup", "LinLow"), v => Assert.Equal(0xAA * 1.0, v));
                List<DateTime> times = file.Values("CanGroup", "#TimingChannel#").Concat(file.Values("LinGroup", "#TimingChannel#")).Cast<DateTime>().ToList();
                // The earliest stamp equals created and the latest lies 0.3 to 3 seconds after it,
                // so stamps are offsets added to the given start time.
                Assert.Equal(created, times.Min());
                Assert.InRange(times.Max(), created.AddMilliseconds(300), created.AddSeconds(3));
            }
        }

        [Fact]
        public void TraceWritesTheLastSecondToTdms()
        {
            using (var folder = new Folder())
            {
                // The last argument keeps one second of history. The 1.8 s wait produces more data
                // than that, so the trace must drop older samples before WriteTraceToFile.
                AnalogStreamApi.StartTrace("atrace", Channels().Take(1).ToList(), Description(folder["trace.tdms"], "Dev1:A0"), 1);
                Folder.Wait(1800);
                CommonApi.WriteTraceToFile("atrace", 0);
                CommonApi.StopStreaming("atrace", 0);

                List<object> values = new TdmsReader(folder["trace.tdms"]).Values("Dev1", "A0");
                Assert.InRange(values.Count, 600, 1300);
                Assert.All(values, v => Assert.Equal(100.0, v));
            }
        }
    }
}
