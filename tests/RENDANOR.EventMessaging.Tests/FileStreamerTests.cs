/*
 * Tests FileStreamer with its ASCII and TDMS strategies, and the TDMS writer adapter on its own,
 * by publishing messages into an EventAggregator and reading the files back. A streamer writes
 * only between Subscribe and Unsubscribe, and Unsubscribe has to come before the file is read. The
 * expected values follow from the raw numbers in the messages, the subscription and the scaling in
 * Description. Tests that pass a bare file name switch the working directory to the temp folder
 * and restore it afterwards.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using RENDANOR.EventMessaging.GenericSubscriber;
using RENDANOR.TDMS.Writer;
using RENDANOR.Tests;
using Xunit;
using static RENDANOR.EventMessaging.Tests.Messages;

namespace RENDANOR.EventMessaging.Tests
{
    public class FileStreamerTests
    {
        [Fact]
        public void AsciiStreamWritesSubscribedCanAndLinLinesAndRotates()
        {
            using (var folder = new TempFolder())
            {
                var aggregator = new EventAggregator();
                // Only CAN 1 and LIN 1 are subscribed, so the CAN 2 message below must not appear
                // in any file.
                var subscription = new SubscriptionList(new List<string> { "CAN 1", "LIN 1" });
                // A bare file name goes to the working folder.
                Environment.CurrentDirectory = folder.Path;
                // <date> in the name becomes the current date as yyyyMMdd, and 1000 is the size at
                // which the file rotates.
                var streamer = new FileStreamer(aggregator, new AsciiFileTypeStrategy(null, subscription, "trace_<date>.asc", 1000));
                // An existing empty file with the target name makes the streamer write
                // trace_<date>(1).asc rather than reuse that file, as the assertions on written[0]
                // and written[1] check.
                File.WriteAllText(folder.File("trace_" + DateTime.Now.ToString("yyyyMMdd") + ".asc"), "");
                streamer.Subscribe<EventAggregatorMessage>(subscription);
                aggregator.Publish(Can("CAN 1", 0x10A96, 0x6A, 0xFF));
                aggregator.Publish(Lin("LIN 1", 0x01, 0x55, 0x3C));
                aggregator.Publish(Can("CAN 2", 0x1, 0x00));
                for (int i = 0; i < 200; i++)
                {
                    aggregator.Publish(Can("CAN 1", (uint)i, (byte)i));
                    // The size is read from the file, which the buffered writes reach a little later.
                    Thread.Sleep(2);
                }
                streamer.Unsubscribe<EventAggregatorMessage>();
                Environment.CurrentDirectory = Path.GetTempPath();

                // Ordering by name length and then by name keeps the rotation order: base file,
                // then (1), then later suffixes.
                string[] written = folder.Files("trace_*.asc").OrderBy(f => f.Length).ThenBy(f => f).ToArray();
                Assert.True(written.Length >= 3, "rotated past the size limit");
                Assert.Empty(File.ReadAllLines(written[0]));
                Assert.EndsWith("(1).asc", written[1]);
                string[] lines = written.SelectMany(File.ReadAllLines).ToArray();
                // The 202 lines are the CAN 1 and LIN 1 messages plus the 200 loop messages; the
                // CAN 2 message is dropped.
                Assert.Equal(202, lines.Length);
                Assert.Equal("1.500000        \tCAN 1          \t0x10A96     \tRx   d\t2\t6A FF ", lines[0]);
                Assert.Equal("2.250000        \tLIN 1          \tTx   d\t3\t01 55 3C ", lines[1]);
                Assert.DoesNotContain(lines, l => l.Contains("CAN 2"));
            }
        }

        /// <summary>
        /// Analog gets two value channels and a time channel, and Can gets a time channel and a
        /// speed channel. A2 is scaled by 0.5 with offset 1, so a raw 3 becomes 2.5 and a raw 20
        /// becomes 11.
        /// </summary>
        private static TdmsFileDescription Description(string path, long maxFileSizeInMegaByte)
        {
            var description = new TdmsFileDescription();
            description.AddFileProperties(path, "tdms", "N", "D", "T", "A", maxFileSizeInMegaByte);
            description.AddChannelGroup("Analog", "", new List<TdmsChannel>
            {
                new TdmsChannel("A0", "", "V", TdmsSupportedDataTypes.Double),
                new TdmsChannel("A2", "", "V", TdmsSupportedDataTypes.Double),
                new TdmsChannel("#TimingChannel#", "", "", TdmsSupportedDataTypes.DateTime),
            });
            description.AddChannelGroup("Can", "", new List<TdmsChannel>
            {
                new TdmsChannel("Time", "", "", TdmsSupportedDataTypes.DateTime),
                new TdmsChannel("Speed", "", "", TdmsSupportedDataTypes.Double),
            });
            description.AddScaling("Analog", "A2", 0.5, 1);
            description.AddProperty(new TdmsProperty("", "", "station", "S1"));
            return description;
        }

        [Fact]
        public void TdmsStreamWritesDeviceDataTimedChannelsAndSelfWritingMessages()
        {
            using (var folder = new TempFolder())
            {
                var aggregator = new EventAggregator();
                var subscription = new AnalogChannelSubscription(new List<SubscribedAnalogChannel>
                {
                    new SubscribedAnalogChannel("10.0.0.1", 5000, 0, new TdmsFileDestination("Analog", "A0")),
                    new SubscribedAnalogChannel("10.0.0.1", 5000, 2, new TdmsFileDestination("Analog", "A2")),
                });
                var streamer = new FileStreamer(aggregator, new TdmsFileTypeStrategy(subscription, Description(folder.File("analog.tdms"), 1)));
                streamer.Subscribe<EventAggregatorMessage>(subscription);
                var device = new AnalogDevicePublicationDetails("10.0.0.1", 5000, 2, 3);
                // The six samples are taken as rows of three channels. 1 and 4 go to A0, and 3 and
                // 6 go to A2, where they are scaled to 2.5 and 4.0.
                aggregator.Publish(new AnalogMessage(new short[] { 1, 2, 3, 4, 5, 6 }, (int)TdmsSupportedDataTypes.Double, device));
                // This device is not subscribed, so its samples appear nowhere.
                aggregator.Publish(new AnalogMessage(new short[] { 9, 9, 9 }, (int)TdmsSupportedDataTypes.Double, new AnalogDevicePublicationDetails("10.0.0.9", 5000, 1, 3)));
                var time = new DateTime(2024, 5, 6, 7, 8, 9, DateTimeKind.Utc);
                var batch = new TimedChannelMessages();
                // The batch writes time into Can/Time and 42 into Can/Speed.
                batch.Add(new TimedChannelMessage("Can", "Time", new List<TimedChannelPoint> { new TimedChannelPoint(time, new List<KeyValuePair<string, double>> { new KeyValuePair<string, double>("Speed", 42) }) }));
                batch.publicationDetails = device;
                aggregator.Publish(batch);
                // The first self-writing message of a file writes its start properties.
                aggregator.Publish(new AnalogDeviceTdmsMessage<short>(new AnalogDeviceMessage<short>(new short[] { 10, 0, 20 }, TdmsSupportedDataTypes.Int16, new List<DateTime> { time }, new AnalogDevicePublicationDetails("10.0.0.1", 5000, 1, 3))));
                var single = new TimedChannelMessage("Can", "Time", new TimedChannelPoint(time.AddSeconds(1), new List<KeyValuePair<string, double>> { new KeyValuePair<string, double>("Speed", 43) })) { publicationDetails = device };
                aggregator.Publish(single);
                var container = new TdmsWaveformsContainer(device);
                // A0 has no scaling, so 7 is written unchanged.
                container.AddWaveform("Analog", "A0", new double[] { 7 }, TdmsSupportedDataTypes.Double);
                aggregator.Publish(container);
                streamer.Unsubscribe<EventAggregatorMessage>();

                var file = new TdmsReader(folder.File("analog.tdms"));
                Assert.Equal("S1", file.Property("/", "station"));
                // A0 collects 1 and 4 from the interleaved message, 10 from the self-writing
                // message and 7 from the waveform, in publish order.
                Assert.Equal(new object[] { 1.0, 4.0, 10.0, 7.0 }, file.Values("Analog", "A0"));
                Assert.Equal(new object[] { 2.5, 4.0, 11.0 }, file.Values("Analog", "A2"));
                Assert.Equal(new object[] { time, time.AddSeconds(1) }, file.Values("Can", "Time"));
                Assert.Equal(new object[] { 42.0, 43.0 }, file.Values("Can", "Speed"));
                // Only the self-writing message adds to the Analog time channel, and it also sets
                // wf_start_time on A0.
                Assert.Equal(new object[] { time }, file.Values("Analog", "#TimingChannel#"));
                Assert.Equal(time, file.Property("/'Analog'/'A0'", "wf_start_time"));
            }
        }

        [Fact]
        public void TdmsStreamRollsOverPastMaxFileSize()
        {
            using (var folder = new TempFolder())
            {
                var aggregator = new EventAggregator();
                var subscription = new AnalogChannelSubscription(new List<SubscribedAnalogChannel> { new SubscribedAnalogChannel("10.0.0.1", 5000, 0, new TdmsFileDestination("Analog", "A0")) });
                Environment.CurrentDirectory = folder.Path;
                // With a maximum of 0 each message ends up in a file of its own, and three .tdms
                // files exist at the end.
                var streamer = new FileStreamer(aggregator, new TdmsFileTypeStrategy(subscription, Description("roll.tdms", 0)));
                streamer.Subscribe<EventAggregatorMessage>(subscription);
                aggregator.Publish(new AnalogMessage(new short[] { 1, 0, 0 }, (int)TdmsSupportedDataTypes.Double, new AnalogDevicePublicationDetails("10.0.0.1", 5000, 1, 3)));
                aggregator.Publish(new AnalogMessage(new short[] { 2, 0, 0 }, (int)TdmsSupportedDataTypes.Double, new AnalogDevicePublicationDetails("10.0.0.1", 5000, 1, 3)));
                streamer.Unsubscribe<EventAggregatorMessage>();
                Environment.CurrentDirectory = Path.GetTempPath();

                Assert.Equal(new object[] { 1.0 }, new TdmsReader(folder.File("roll.tdms")).Values("Analog", "A0"));
                Assert.Equal(new object[] { 2.0 }, new TdmsReader(folder.File("roll(1).tdms")).Values("Analog", "A0"));
                Assert.Equal(3, folder.Files("*.tdms").Length);
            }
        }

        [Fact]
        public void AdapterRefusesMessagesWithoutAnOpenFile()
        {
            using (var folder = new TempFolder())
            {
                var subscription = new AnalogChannelSubscription(new List<SubscribedAnalogChannel>());
                var adapter = new TdmsFileWriterAdapter(subscription, Description(folder.File("a.tdms"), 1));
                var message = new AnalogMessage(new short[0], 1, new AnalogDevicePublicationDetails("x", 1, 0, 3));
                // Until NewFile opens a file every write throws, and after CloseFile writes throw
                // again.
                Assert.Equal("File not ready.", Assert.Throws<Exception>(() => adapter.WriteToFile(message)).Message);
                adapter.NewFile();
                // A null message is accepted once a file is open.
                adapter.WriteToFile(null);
                // A CAN message is not an analog message, so the adapter fails with
                // InvalidCastException.
                Assert.Throws<InvalidCastException>(() => adapter.WriteToFile(Can("CAN 1", 1)));
                adapter.CloseFile();
                Assert.Throws<Exception>(() => adapter.WriteToFile(message));
            }
        }
    }
}
