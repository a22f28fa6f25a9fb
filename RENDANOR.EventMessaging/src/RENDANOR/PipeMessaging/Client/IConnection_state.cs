/*
 * Defines the client connection states and a contract for state objects, which report whether
 * connecting or disconnecting is allowed, perform those actions on the client, read and write
 * messages, and report their state.
 */
namespace RENDANOR.PipeMessaging.Client
{
    public enum ConnectionState
    {
        Disconnected,
        TryConnect,
        Connected,

    }

    public interface IClientConnectionState
    {
        bool CanTryToConnect();
        bool TryToConnect(PipeMessagingClient Client);

        bool CanDisconnect();
        void Disconnect(PipeMessagingClient Client);

        bool IsConnected();

        void WriteMessage(PipeMessage Message);
        PipeMessage ReadMessage();

        ConnectionState GetConnectionState();
    }
}
