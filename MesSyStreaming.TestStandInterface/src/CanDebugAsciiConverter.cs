/*
 * Passes CAN/LIN messages on as raw bytes through MesSyCanLinMessageSupport for debug streams; any
 * other message type throws NotSupportedException.
 */
using System;

using RENDANOR.EventMessaging.GenericSubscriber;
using RENDANOR.EventMessaging;

namespace MesSyStreaming.TestStandInterface
{
    public class CanDebugAsciiConverter : IAsciiConverter
    {
        public Byte[] Convert(EventAggregatorMessage msg, ISubscription Subscription)
        {
            if (msg is MesSyCanLinMessage)
            {
                return MesSyCanLinMessageSupport.MesSyCanLinMessageToRawBytes(msg);
            }
            else
            {
                throw new NotSupportedException();
            }
        }
    }
}
