/*
 * Defines three process states, three commands, and a command contract that pairs a name with an
 * Execute action.
 */
namespace RENDANOR.EventMessaging.GenericSubscriber
{
    enum ProcessState
    {
        NotConnected,
        Configuration,
        Transmission,
    }
    enum Command
    {
        StartConfiguration,
        StartTransmission,
        ConnectionLost
    }

    interface ICommand
    {
        string Name { get; }
        void Execute();
    }
}
