/*
 * Starts a CAN/LIN stream into an ASCII file and an analog stream into a TDMS file, lets both run
 * for three seconds, stops them and lists the files. The names "can" and "analog" given at start
 * are the handles that CommonApi later uses to query and stop each stream. The analog channels are
 * subscribed by device, port and channel index, and each maps to a group and channel name that the
 * TDMS description must declare in the same form.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using MesSyStreaming.TestStandInterface;
using RENDANOR.TDMS.Writer;

namespace RENDANOR.Examples
{
    /// <summary>
    /// Does TestStand's part against running MesSy devices (or their stand-in): a CAN/LIN stream to
    /// a text file and an analog stream to a TDMS file for a few seconds, then prints the files.
    /// </summary>
    public static class StreamingExample
    {
        public static void Run(string folder, string ip, int canLinPort, int analogPort)
        {
            // The folder must exist before either stream is given a file path inside it.
            Directory.CreateDirectory(folder);
            // Streams controller CAN channel 0 of the device at ip:canLinPort under the interface
            // name "CAN 1" into a time-stamped .asc file.
            CanLinStreamApi.StartStreaming("can", new MesSyCanLinSubscriptionDetails(ip, canLinPort, 0, (int)StreamingSource.ControllerCanChannel0, "CAN 1"), null,
                new AsciiFileProperties(Path.Combine(folder, "canlin_<date>_<time>.asc"), 10, (int)FileFormat.Ascii));

            // Channels 0 and 1 on analogPort are routed to Analog/Channel0 and Analog/Channel1,
            // the same names added to channelList and to the "Analog" group below.
            var channels = new SubscriptionList();
            channels.AddSubscription(ip, analogPort, 0, "Analog", "Channel0");
            channels.AddSubscription(ip, analogPort, 1, "Analog", "Channel1");
            var channelList = new TdmsChannelList();
            channelList.AddTdmsChannel("Channel0", "", "V", TdmsSupportedDataTypes.Double);
            channelList.AddTdmsChannel("Channel1", "", "V", TdmsSupportedDataTypes.Double);
            // Holds the file properties and the group layout that
            // AnalogStreamApi.StartFileStreaming uses to create the TDMS file.
            var description = new TdmsFileLvFacade();
            description.AddFileProperties(Path.Combine(folder, "analog_<date>_<time>.tdms"), "tdms", "analog", "streaming example", "MesSy", Environment.UserName, 10);
            description.AddChannelGroup("Analog", "", channelList.GetTdmsChannels());
            AnalogStreamApi.StartFileStreaming("analog", channels.GetSubscriptions(), description);

            // Both streams run for 3000 ms before they are queried and stopped.
            Thread.Sleep(3000);
            Console.WriteLine("publisher ticks: " + CommonApi.GetPublisherTicks("can"));
            // Stopped by the same names used to start them; both are stopped before the folder is
            // listed.
            CommonApi.StopStreaming("can", 0);
            CommonApi.StopStreaming("analog", 0);

            foreach (string file in Directory.GetFiles(folder))
            {
                Console.WriteLine($"{file} ({new FileInfo(file).Length} bytes)");
                if (file.EndsWith(".asc"))
                {
                    // File.ReadLines is lazy, so only the first four lines of each .asc file are
                    // read and printed.
                    File.ReadLines(file).Take(4).ToList().ForEach(Console.WriteLine);
                }
            }
        }
    }
}
