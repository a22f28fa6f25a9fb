namespace RENDANOR.EventMessaging
{
    /// <summary>
    /// Base of the publishers: sends their messages to the event aggregator.
    /// </summary>
    public abstract class Publisher
    {
        private readonly EventAggregator eventAggregator;

        protected Publisher(EventAggregator eventAggregator)
        {
            this.eventAggregator = eventAggregator;
        }

        protected void PublishMessage(EventAggregatorMessage message)
        {
            eventAggregator.Publish(message);
        }
    }
}
