/*
 * Decides whether a published CAN/LIN packet belongs to a subscriber by comparing its IP address,
 * microcontroller index and source with a list of subscribed devices and their sources.
 * SubscriptionMatches first checks the type of the details. It then requires a device with the
 * same IP, and a source on such a device with the same index and source. SubscribedDevices must be
 * set before any match, since both checks loop over it.
 */
using System.Collections.Generic;
using RENDANOR.EventMessaging;

namespace MesSyStreaming.TestStandInterface
{
    /// <summary>
    /// Lists the devices and sources a subscriber wants to receive.
    /// </summary>
    public class MesSyCanLinSubscriptionDetails : ISubscription
    {
        /// <summary>
        /// Leaves SubscribedDevices null, so it has to be assigned before SubscriptionMatches runs.
        /// </summary>
        public MesSyCanLinSubscriptionDetails()
        {
        }

        public List<SubscribedDevice> SubscribedDevices { get; set; }

        public MesSyCanLinSubscriptionDetails(List<SubscribedDevice> SubscribedDevices)
        {
            // Keeps the caller's list itself, not a copy, so later changes to that list change
            // what matches.
            this.SubscribedDevices = SubscribedDevices;
        }

        /// <summary>
        /// Shortcut for a subscription to a single device with a single source.
        /// </summary>
        public MesSyCanLinSubscriptionDetails(string IpAddress, int Port, int MicrocontrollerIndex, int ControllerSourceToStream, string NameOfStreamingSource)
        {
            SubscribedDevices = new List<SubscribedDevice>();
            List<SubscribedSource> subscribedSources = new List<SubscribedSource>();
            subscribedSources.Add(new SubscribedSource(MicrocontrollerIndex, ControllerSourceToStream, NameOfStreamingSource));
            
            SubscribedDevices.Add(new SubscribedDevice(IpAddress, Port, subscribedSources));
        }

        /// <summary>
        /// The packet's index and source must match a source of the subscribed device with the
        /// packet's IP address.
        /// </summary>
        public bool SubscriptionMatches(IPublicationDetails publicationDetails)
        {
            // The type test comes first, so the casts in the helpers are reached only for
            // MesSyCanLinPublicationDetails. Any other type returns false.
            return (
                       publicationDetails is MesSyCanLinPublicationDetails
                       &&
                       (
                           IpAddressesMatch(publicationDetails) 
                           && 
                           IsSubscribedMessage(publicationDetails)
                       )
                   );
        }

        /// <summary>
        /// Breaks at the first hit so a later mismatch does not reset retVal.
        /// </summary>
        private bool IsSubscribedMessage(IPublicationDetails publicationDetails)
        {
            bool retVal = false;

            // Several devices may share an IP. A device with that IP but no matching source lets
            // the search continue with the next device.
            foreach (SubscribedDevice deviceCandidate in SubscribedDevices)
            {
                if (deviceCandidate.IpAddress != ((MesSyCanLinPublicationDetails)publicationDetails).IpAddress)
                    continue;
                foreach (SubscribedSource source in deviceCandidate.SubscribedSources)
                {
                    retVal = ((source.MicrocontrollerIndex == ((MesSyCanLinPublicationDetails)publicationDetails).MicrocontrollerIndex)
                              && (source.ControllerSourceToStream == ((MesSyCanLinPublicationDetails)publicationDetails).ControllerSourceToStream));

                    if (retVal)
                        break;
                }
                if (retVal)
                    break;
            }

            return retVal;
        }

        private bool IpAddressesMatch(IPublicationDetails publicationDetails)
        {
            bool retVal = false;

            foreach (SubscribedDevice deviceCandidate in SubscribedDevices)
            {
                if (deviceCandidate.IpAddress == ((MesSyCanLinPublicationDetails)publicationDetails).IpAddress)
                {
                    retVal = true;
                    break;
                }
            }

            return retVal;
        }
    }
}
