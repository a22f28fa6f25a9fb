namespace RENDANOR.EventMessaging.GenericSubscriber
{
    /// <summary>
    /// Ties an event bus subscription to a file strategy: subscribing opens a file and
    /// unsubscribing closes it.
    /// </summary>
    public class FileStreamer : IGenericSubscriber
    {
        private readonly IFileTypeStrategy fileStreamer;
        private readonly EventAggregator eventAggregator;
        private readonly BasicSubscriber subscriber = new BasicSubscriber();
        public ISubscription SubscriptionDetails { get; private set; }

        public FileStreamer(EventAggregator eventAggregator, IFileTypeStrategy fileStreamer)
        {
            this.eventAggregator = eventAggregator;
            this.fileStreamer = fileStreamer;
        }

        public void Subscribe<T>(ISubscription SubscriptionDetails)
        { 
            this.SubscriptionDetails = SubscriptionDetails;
            subscriber.SubscribeMessages<T>(eventAggregator, ReceiveMessage<T>, SubscriptionDetails);
            fileStreamer.NewFile();
        }

        public void Unsubscribe<T>()
        {
            subscriber.UnsubscribeMessages<T>();
            fileStreamer.CloseFile();
        }

        public void ReceiveMessage<T>(T Message)
        {
            // A message that is not an EventAggregatorMessage reaches the writer as null, which
            // drops it.
            if (Message != null)
            {
                fileStreamer.WriteToFile(Message as EventAggregatorMessage);
            }
        }
    }
}
