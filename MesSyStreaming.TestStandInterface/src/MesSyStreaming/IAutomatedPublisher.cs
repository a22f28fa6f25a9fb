/*
 * Contract for a publisher that connects, disconnects and reports its tick count.
 */
namespace MesSyStreaming
{
    public interface IAutomatedPublisher
    {
        void Connect();
        void Disconnect();
        long GetPublisherTicks();
    }
}
