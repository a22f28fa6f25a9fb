using System;
using System.Collections.Generic;

namespace RENDANOR.EventMessaging.GenericSubscriber
{
    /// <summary>
    /// Pairs one timestamp with the channel values sampled at that moment. A list allows duplicate
    /// channel names.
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
