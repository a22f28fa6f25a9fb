/*
 * Feeds CAN and analog messages through one EventAggregator into two FileStreamers, one writing
 * ASCII and one writing TDMS, then lists the files that were written. Each streamer gets a
 * strategy built around the same subscription it later subscribes with. All subscriptions are made
 * before the first Publish and removed only after the last one. Only once both are unsubscribed
 * does the method read the folder.
 */
using System;
using System.Collections.Generic;
using System.IO;
using RENDANOR.EventMessaging;
using RENDANOR.EventMessaging.GenericSubscriber;
using RENDANOR.TDMS.Writer;

namespace RENDANOR.Examples
{
    /// <summary>
    /// Publishes CAN messages and an analog device message through an EventAggregator into an
    /// ASCII and a TDMS FileStreamer, then prints the files written.
    /// </summary>
    public static class MessagesExample
    {
        public static void Run(string folder)
        {
            // The folder must exist before either strategy is given a path inside it.
            Directory.CreateDirectory(folder);
            var aggregator = new EventAggregator();

            // Filters by interface name; the CAN messages published below use "CAN 1", so they
            // match this list.
            var canSubscription = new SubscriptionList(new List<string> { "CAN 1" });
            var ascii = new FileStreamer(aggregator, new AsciiFileTypeStrategy(null, canSubscription, Path.Combine(folder, "can_<date>_<time>.asc"), 1000000));
            ascii.Subscribe<EventAggregatorMessage>(canSubscription);

            // Selects channels 0 and 1 of the device at port 5000 and maps each one to a TDMS
            // group and channel. These names must match the group and channels that the
            // description declares below.
            var analogSubscription = new AnalogChannelSubscription(new List<SubscribedAnalogChannel>
            {
                new SubscribedAnalogChannel("127.0.0.1", 5000, 0, new TdmsFileDestination("Analog", "Channel0")),
                new SubscribedAnalogChannel("127.0.0.1", 5000, 1, new TdmsFileDestination("Analog", "Channel1")),
            });
            var description = new TdmsFileDescription();
            // The TDMS file sits in the same folder, with a fixed name.
            description.AddFileProperties(Path.Combine(folder, "analog.tdms"), "tdms", "analog", "example", "messages example", Environment.UserName, 10);
            // Declares the "Analog" group and the two channel names that the subscribed channels
            // point to, both of type Double.
            description.AddChannelGroup("Analog", "two channels of one device", new List<TdmsChannel>
            {
                new TdmsChannel("Channel0", "", "V", TdmsSupportedDataTypes.Double),
                new TdmsChannel("Channel1", "", "V", TdmsSupportedDataTypes.Double),
            });
            var tdms = new FileStreamer(aggregator, new TdmsFileTypeStrategy(analogSubscription, description));
            tdms.Subscribe<EventAggregatorMessage>(analogSubscription);

            for (uint i = 0; i < 3; i++)
            {
                // Three messages with IDs 0x100, 0x101 and 0x102 and timestamps 0, 0.01 and 0.02
                // s. DLC 2 matches the two data bytes, which are the loop index and 0xFF.
                aggregator.Publish(new GenericCanMessage(new GenericCanMessageStruct { Interface = "CAN 1", CanId = 0x100 + i, TimeStamp = i * 0.01, IsRxMessage = true, DLC = 2, Data = new byte[] { (byte)i, 0xFF } }));
            }
            // Two data sets of a device with three channels, interleaved by data set.
            aggregator.Publish(new AnalogMessage(new short[] { 10, 20, 30, 11, 21, 31 }, (int)TdmsSupportedDataTypes.Double, new AnalogDevicePublicationDetails("127.0.0.1", 5000, 2, 3)));

            // Both streamers are unsubscribed before the folder is listed, so no publishing is
            // still going on when the files are read.
            ascii.Unsubscribe<EventAggregatorMessage>();
            tdms.Unsubscribe<EventAggregatorMessage>();

            foreach (string file in Directory.GetFiles(folder))
            {
                Console.WriteLine($"{file} ({new FileInfo(file).Length} bytes)");
                // Only the ASCII files are printed in full; the TDMS file is listed by size alone.
                if (file.EndsWith(".asc"))
                {
                    Console.Write(File.ReadAllText(file));
                }
            }
        }
    }
}
