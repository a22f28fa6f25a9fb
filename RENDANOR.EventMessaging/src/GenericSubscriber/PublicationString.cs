/*
 * Wraps one string as publication details, which SubscriptionList compares against its entries.
 */
namespace RENDANOR.EventMessaging.GenericSubscriber
{
    public class PublicationString : IPublicationDetails
    {
        public string publicationString { get; }

        public PublicationString(string publicationDetails)
        {
            this.publicationString = publicationDetails;
        }
    }
}
