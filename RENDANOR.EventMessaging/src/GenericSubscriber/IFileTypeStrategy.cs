/*
 * Contract to start a file, write event messages to it, and close it.
 */
namespace RENDANOR.EventMessaging.GenericSubscriber
{
    public interface IFileTypeStrategy
    {
        void NewFile();
        void CloseFile();
        void WriteToFile(EventAggregatorMessage Message);
    }
}
