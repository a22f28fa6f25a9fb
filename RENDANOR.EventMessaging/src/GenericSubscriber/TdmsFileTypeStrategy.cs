using System;
using System.Diagnostics.CodeAnalysis;
using System.Text;

namespace RENDANOR.EventMessaging.GenericSubscriber
{
    /// <summary>
    /// Accepts only AnalogChannelSubscription and sends every call through a SlowFileIoProxy that
    /// wraps a TdmsFileWriterAdapter; an optional converter transforms each message before it is
    /// written.
    /// </summary>
    [ExcludeFromCodeCoverage]
    public class TdmsFileTypeStrategy : IFileTypeStrategy
    {

        private volatile SlowFileIoProxy tdmsFileHandler;
        private readonly ITdmsConverter converter;

        public TdmsFileTypeStrategy(ISubscription SubscriptionDetails, TdmsFileDescription tdmsFileDescription)
        {
            CheckAndAddSubscription(SubscriptionDetails,tdmsFileDescription);
        }

        public TdmsFileTypeStrategy(ISubscription SubscriptionDetails, TdmsFileDescription tdmsFileDescription,ITdmsConverter converter)
        {
            CheckAndAddSubscription(SubscriptionDetails, tdmsFileDescription);
            this.converter = converter;
        }

        /// <summary>
        /// Only an AnalogChannelSubscription is accepted. Any other subscription, or null, throws
        /// ArgumentException.
        /// </summary>
        private void CheckAndAddSubscription(ISubscription SubscriptionDetails,TdmsFileDescription tdmsFileDescription)
        {
            if (SubscriptionDetails is AnalogChannelSubscription)
            {
                tdmsFileHandler = new SlowFileIoProxy(new TdmsFileWriterAdapter(SubscriptionDetails as AnalogChannelSubscription, tdmsFileDescription));
            }
            else throw (new ArgumentException("SubscriptionDetails"));
        }

        public void CloseFile()
        {
            tdmsFileHandler.CloseFile();
        }

        public void NewFile()
        {
            tdmsFileHandler.NewFile();
        }

        public void WriteToFile(EventAggregatorMessage Message)
        {
            // Without a converter the message is passed through unchanged.
            // When a converter is present, its result is what gets written. The adapter ignores a
            // null result.
            if (converter != null)
            {
                tdmsFileHandler.WriteToFile(converter.Convert(Message));
            }
            else
            {
                tdmsFileHandler.WriteToFile(Message);
            }
        }
    }
}
