/*
 * Carries timestamped channel values to the TDMS writer adapter. A TimedChannelMessages wraps a
 * list of TimedChannelMessage entries, each naming a channel group and its timing channel. Each
 * entry holds points whose timestamps go to that timing channel and whose values go to channels
 * named by key in the same group.
 */
using System;
using System.Collections.Generic;

namespace RENDANOR.EventMessaging.GenericSubscriber
{
    public class TimedChannelMessages: EventAggregatorMessage
    {
        public List<TimedChannelMessage> messages { get; }

        /// <summary>
        /// Starts empty; Add appends entries in order, and the adapter writes them in that order.
        /// </summary>
        public TimedChannelMessages()
        {
            messages = new List<TimedChannelMessage>();
        }

        public void Add(TimedChannelMessage msg)
        {
            messages.Add(msg);
        }
    }

    public partial class TimedChannelMessage
    {
        public string ChannelGroup { get; }
        public string TimingChannelName { get; }
        public List<TimedChannelPoint> TimedChannelPoints { get; }

        public TimedChannelMessage(string ChannelGroup, string TimingChannelName, List<TimedChannelPoint> TimedChannelPoints)
        {
            this.ChannelGroup = ChannelGroup;
            this.TimingChannelName = TimingChannelName;
            this.TimedChannelPoints = TimedChannelPoints;
        }
    }

    /// <summary>
    /// One timestamp and the values sampled at that moment, keyed by channel name within the
    /// group. A list allows duplicate channel names.
    /// </summary>
    public class TimedChannelPoint
    {
        public DateTime timeStamp { get; }
        public List<KeyValuePair<string, double>> ChannelValuePairs { get; }

        public TimedChannelPoint(DateTime timeStamp, List<KeyValuePair<string, double>> ChannelValuePairs)
        {
            this.timeStamp = timeStamp;
            this.ChannelValuePairs = ChannelValuePairs;
        }
    }
}
