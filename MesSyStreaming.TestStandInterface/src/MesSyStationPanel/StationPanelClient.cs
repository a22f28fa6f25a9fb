/*
 * Static wrapper around one named-pipe client that reads CAN/LIN frames for station panels.
 * TryToConnect takes parallel arrays with one entry per streamed source. It groups them by device
 * IP into subscription details before connecting. GetMessages returns the received messages as a
 * string, with a success flag.
 */
using RENDANOR.EventMessaging.GenericSubscriber;
using MesSyStreaming.TestStandInterface;
using System.Collections.Generic;
using System.Linq;
using System;
using MesSyStreaming;

namespace MesSyStationPanel
{
    /// <summary>
    /// To read Can Frames for station panels you just have to
    /// 1. Connect
    /// </summary>
    public static class StationPanelClient
    {
        private static ExtAppSubscriberClient extAppSubscriberClient = new ExtAppSubscriberClient("MesSy.StationPanel.Pipe");

        public static bool ConnectedToServer()
        {
            return extAppSubscriberClient.ConnectedToServer();
        }

        /// <summary>
        /// Every array must have one entry per source, and all arrays must be the same length.
        /// </summary>
        public static bool TryToConnect(string StreamIdentifyer, string[] IpAddresses, int[] Ports, int[] MicrocontrollerIndexes, int[] ControllerSourcesToStream, string[] NamesOfStreamingSources)
        {
            return extAppSubscriberClient.TryToConnect(StreamIdentifyer, getSubscriptionDetails(IpAddresses, Ports, MicrocontrollerIndexes, ControllerSourcesToStream, NamesOfStreamingSources));
        }

        public static void Disconnect()
        {
            extAppSubscriberClient.Disconnect();
        }

        public static bool GetMessages(out string messages)
        {
            return extAppSubscriberClient.GetMessages<MesSyCanLinMessage,MesSyCanLinPublicationDetails>(out messages);
        }

        #region private methods

        private static MesSyCanLinSubscriptionDetails getSubscriptionDetails(string[] IpAddresses, int[] Ports, int[] MicrocontrollerIndexes, int[] ControllerSourcesToStream, string[] NameOfStreamingSource)
        {
            // Sorts in place, so the caller's arrays come back reordered by IP address.
            SortArraysAccordingToIpAddresses(IpAddresses, Ports, MicrocontrollerIndexes, ControllerSourcesToStream, NameOfStreamingSource);

            var subscribedDevices = new List<SubscribedDevice>();

            var index = 0;
            // An empty IpAddresses array throws IndexOutOfRangeException here.
            var ipAddress = IpAddresses[index];
            while (true)
            {
                var subscribedSources = new List<SubscribedSource>();
                // Collects the run of adjacent entries that share the current IP. For example, IPs
                // [B, A, B] sorted to [A, B, B] yield device A with one source and device B with
                // two.
                while (IpAddresses[index] == ipAddress)
                {
                    var subscribedSource = new SubscribedSource(MicrocontrollerIndexes[index], ControllerSourcesToStream[index], NameOfStreamingSource[index]);
                    subscribedSources.Add(subscribedSource);
                    index++;
                    //this is important if only one IPAddress is given, else it wouldn't stop
                    if (index >= IpAddresses.Length)
                    {
                        break;
                    }
                }

                // The port comes from the last entry of the group, so other ports given for the
                // same IP are ignored.
                subscribedDevices.Add(new SubscribedDevice(IpAddresses[index - 1], Ports[index - 1], subscribedSources));
                if (index >= IpAddresses.Length)
                {
                    break;
                }
                ipAddress = IpAddresses[index];
            }

            return new MesSyCanLinSubscriptionDetails(subscribedDevices);
        }

        private static void SortArraysAccordingToIpAddresses(string[] IpAddresses, int[] Ports, int[] MicroControllerIndexes, int[] ControllerSourcesToStream, string[] NameOfStreamingSource)
        {
            // Array.Sort(keys, items) reorders items by the keys. Copies of IpAddresses are used
            // so the keys stay unsorted for each pass. The last call then sorts IpAddresses
            // itself, together with the names.
            Array.Sort(IpAddresses.ToArray(), Ports);
            Array.Sort(IpAddresses.ToArray(), MicroControllerIndexes);
            Array.Sort(IpAddresses.ToArray(), ControllerSourcesToStream);
            Array.Sort(IpAddresses, NameOfStreamingSource);
        }

        #endregion
    }
}
