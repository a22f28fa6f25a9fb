/*
 * Connects an event aggregator subscription to a file-writing strategy. Subscribe stores the
 * subscription details, opens a new file and registers ReceiveMessage with a BasicSubscriber,
 * which then forwards each non-null message to the strategy. Unsubscribe removes the registration
 * first and closes the file afterwards.
 */
using RENDANOR.EventMessaging;

namespace RENDANOR.EventMessaging.GenericSubscriber
{
    public class FileStreamer : IGenericSubscriber
    {
        readonly BasicSubscriber subscriber = new BasicSubscriber();
        public ISubscription SubscriptionDetails { get; private set; }
        readonly IFileTypeStrategy fileStreamer;
        readonly EventAggregator eventAggregator;

        public FileStreamer(EventAggregator eventAggregator, IFileTypeStrategy fileStreamer)
        {
            this.eventAggregator = eventAggregator;
            this.fileStreamer = fileStreamer;
        }
        public void Subscribe<T>(ISubscription SubscriptionDetails)
        {
            this.SubscriptionDetails = SubscriptionDetails;                        
            // Opened before subscribing, so the first message finds the file ready.
            fileStreamer.NewFile();
            subscriber.SubscribeMessages<T>(eventAggregator, ReceiveMessage, SubscriptionDetails);
        }

        public void Unsubscribe<T>()
        {
            subscriber.UnsubscribeMessages<T>();
            fileStreamer.CloseFile();
        }

        public void ReceiveMessage<T>(T Message)
        {
            if (Message != null)
                fileStreamer.WriteToFile(Message as EventAggregatorMessage);
        }

    }
}
