/*
 * Contract that turns an event message, given its subscription, into a byte array.
 */
using System;

namespace RENDANOR.EventMessaging.GenericSubscriber
{
    public interface IAsciiConverter
    {
        Byte[] Convert(EventAggregatorMessage msg, ISubscription subscription);
    }
}
