/*
 * Collects analog channel subscriptions one at a time. The five-value overload builds the channel
 * with a TDMS destination made of a group name and a channel name. GetSubscriptions returns the
 * list itself, so later adds show up in it.
 */
using RENDANOR.EventMessaging.GenericSubscriber;
using System.Collections.Generic;

namespace MesSyStreaming.TestStandInterface
{
    public class SubscriptionList
    {
        private List<SubscribedAnalogChannel> subscribedSources = new List<SubscribedAnalogChannel>();

        public void AddSubscription(SubscribedAnalogChannel source)
        {
            subscribedSources.Add(source);
        }

        public void AddSubscription(string IpAddress, int Port, int AnalogChannel, string GroupName, string ChannelName)
        {
            subscribedSources.Add(new SubscribedAnalogChannel(IpAddress, Port, AnalogChannel, new TdmsFileDestination(GroupName, ChannelName)));
        }

        public List<SubscribedAnalogChannel> GetSubscriptions()
        {
            return subscribedSources;
        }
    }
}
