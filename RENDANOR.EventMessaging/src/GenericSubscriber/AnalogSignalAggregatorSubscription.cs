/*
 * Decides whether a published analog message concerns one of a configured list of sources.
 * SubscriptionMatches dispatches on the runtime type of the publication details: device details
 * need only an IP address found in the list, while channel details need a single entry whose IP
 * address and channel both match. Any other details type, or null, never matches. Each subscribed
 * entry also carries a port and a TDMS file destination, which the matching does not read.
 */
using RENDANOR.TDMS.Writer;
using Newtonsoft.Json;
using System.Collections.Generic;
namespace RENDANOR.EventMessaging.GenericSubscriber
{
    /// <summary>
    /// An analog subscription. Device-level messages match on IP address only; channel-level
    /// messages must match an IP address and a channel number.
    /// </summary>
    public class AnalogChannelSubscription : ISubscription
    {
        /// <summary>
        /// Must not be null, or every match call throws in its foreach. An empty list matches
        /// nothing.
        /// </summary>
        public List<SubscribedAnalogChannel> subscribedSources;

        public AnalogChannelSubscription(List<SubscribedAnalogChannel> subscribedSources)
        {
            // Stores the caller's list itself, so later changes to that list change what matches.
            this.subscribedSources = subscribedSources;
        }

        public bool SubscriptionMatches(IPublicationDetails publicationDetails)
        {
            if (publicationDetails is AnalogDevicePublicationDetails)
            {
                return IpAddressesMatch(publicationDetails);
            }
            else if (publicationDetails is AnalogChannelPublicationDetails)
            {
                return IpAddressesMatch(publicationDetails) && IsSubscribedChannel(publicationDetails);
            }
            else
            {
                return false;
            }
        }
        /// <summary>
        /// Port plays no part in matching; only the IP address string is compared, exactly.
        /// </summary>
        private bool IpAddressesMatch(IPublicationDetails publicationDetails)
        {
            bool matchFound = false;
            // Both branches run the same search. The type test only picks which cast supplies
            // IpAddress, and any other type falls through to false.
            if (publicationDetails is AnalogChannelPublicationDetails)
            {
                foreach (SubscribedAnalogChannel subscribedAnalogSource in subscribedSources)
                {
                    if (subscribedAnalogSource.IpAddress == (publicationDetails as AnalogChannelPublicationDetails).IpAddress)
                    {
                        matchFound = true;
                        break;
                    }
                }
            }
            else if (publicationDetails is AnalogDevicePublicationDetails)
            {
                foreach (SubscribedAnalogChannel subscribedAnalogSource in subscribedSources)
                {
                    if (subscribedAnalogSource.IpAddress == (publicationDetails as AnalogDevicePublicationDetails).IpAddress)
                    {
                        matchFound = true;
                        break;
                    }
                }
            }
            // False when the list is empty or no entry has the same address.
            return matchFound;
        }

        private bool IsSubscribedChannel(object publicationDetails)
        {
            bool subscribedChannelFound = false;
            foreach (SubscribedAnalogChannel subscribedAnalogSource in subscribedSources)
            {
                // Only called for channel details. With any other type, the cast gives null and
                // this throws. IP address and channel must match on the same entry.
                subscribedChannelFound = subscribedAnalogSource.IpAddress == (publicationDetails as AnalogChannelPublicationDetails).IpAddress
                    && subscribedAnalogSource.AnalogChannel == (publicationDetails as AnalogChannelPublicationDetails).AnalogChannel;
                // The first entry that matches on both fields ends the search. Otherwise the flag
                // holds the last entry's result, which is false.
                if (subscribedChannelFound)
                    break;
            }
            return subscribedChannelFound;
        }
    }

    public class SubscribedAnalogChannel
    {
        public string IpAddress { get; }
        public int Port { get; }
        public int AnalogChannel { get; }
        /// <summary>
        /// Carried for the code that writes the data, not used in matching.
        /// </summary>
        public TdmsFileDestination FileDestination { get;  }

        public SubscribedAnalogChannel(string IpAddress, int Port, int AnalogChannel, TdmsFileDestination FileDestination)
        {
            this.IpAddress = IpAddress;
            this.Port = Port;
            this.AnalogChannel = AnalogChannel;
            this.FileDestination = FileDestination;
        }
    }

    public class AnalogChannelPublicationDetails : IPublicationDetails
    {
        public string IpAddress { get; set; }
        public int Port { get; set; }
        public int AnalogChannel { get; set; }

        public AnalogChannelPublicationDetails(string IpAddress, int Port, int AnalogChannel)
        {
            this.IpAddress = IpAddress;
            this.Port = Port;
            this.AnalogChannel = AnalogChannel;
        }
    }
}
