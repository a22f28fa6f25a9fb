/*
 * Contract that converts one event message into another EventAggregatorMessage.
 */
using System;

namespace RENDANOR.EventMessaging.GenericSubscriber
{
    public interface ITdmsConverter
    {
        EventAggregatorMessage Convert(EventAggregatorMessage msg);
    }
}
