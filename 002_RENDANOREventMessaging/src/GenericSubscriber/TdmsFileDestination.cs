namespace RENDANOR.EventMessaging.GenericSubscriber
{
    /// <summary>
    /// Describes the destination of a subscribed message
    /// </summary>
    public class TdmsFileDestination
    {
        /// <summary>
        /// Name of the channel group
        /// </summary>
        public string GroupName { get; }

        /// <summary>
        /// Name of the channel
        /// </summary>
        public string ChannelName { get; }

        /// <summary>
        /// Creates a new TdmsFileDestination that describes the destination of a subscribed message
        /// </summary>
        /// <param name="GroupName">The name of the channel group</param>
        /// <param name="ChannelName">the name of the channel</param>
        public TdmsFileDestination(string GroupName, string ChannelName)
        {
            // Both values are stored as given. Null is not checked here.
            this.GroupName= GroupName;
            this.ChannelName = ChannelName;
        }
    }
}
