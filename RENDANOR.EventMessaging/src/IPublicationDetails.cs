namespace RENDANOR.EventMessaging
{
    /// <summary>
    /// Marks what a publisher tells about a message (device, channel, interface), so that
    /// subscriptions can decide whether they want it.
    /// </summary>
    public interface IPublicationDetails
    {
    }
}
