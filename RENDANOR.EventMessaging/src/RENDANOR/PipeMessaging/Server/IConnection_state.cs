/*
 * Defines the server connection states and a contract for state objects, which report whether
 * waiting for a client or closing is allowed, perform those actions on the server, and report
 * their state.
 */
using System.IO.Pipes;

namespace RENDANOR.PipeMessaging.Server
{
    public enum ConnectionState
    {
        Disconnected,
        WaitForConnection,
        Connected,

    }

    public interface IServerConnectionState
    {
        bool CanWaitForConnection();
        void WaitForConnection(PipeMessagingServer Server);

        bool CanClose();
        void Close(PipeMessagingServer Server);

        bool ClientIsConnected();

        /// <summary>
        /// Unlike the client contract, reads and writes here take the server as an argument.
        /// </summary>
        void WriteMessage(PipeMessagingServer Server, PipeMessage Message);
        PipeMessage ReadMessage(PipeMessagingServer Server);

        ConnectionState GetConnectionState();
    }
}
