/*
 * These are the three states of PipeMessagingClient, and each one answers every client call for
 * its state. Disconnected opens the pipe on TryToConnect. TryConnect is held during the attempt
 * and refuses every call. Connected owns the pipe stream. The states replace each other through
 * Client.State, so what a call does depends on which instance is current. After a failed read or
 * write, IsConnected reports false, but the state stays Connected until Disconnect is called.
 */
using System;
using System.IO;
using System.IO.Pipes;

namespace RENDANOR.PipeMessaging.Client
{
    /// <summary>
    /// Not connected: the client can only try to connect.
    /// </summary>
    internal class DisconnectedClientState : IClientConnectionState
    {
        public bool CanTryToConnect() => true;

        public bool TryToConnect(PipeMessagingClient Client)
        {
            // The state is set before the blocking Connect, so another TryToConnect during the
            // attempt finds CanTryToConnect false.
            Client.State = new TryConnectClientState();
            var pipe = new NamedPipeClientStream(".", Client.PipeName, PipeDirection.InOut);
            try
            {
                // Connect waits up to ConnectTimeout (2000 ms); if no server appears in that time,
                // it throws TimeoutException.
                pipe.Connect(PipeMessagingClient.ConnectTimeout);
                Client.State = new ConnectedClientState(pipe);
                return true;
            }
            catch (Exception e) when (e is TimeoutException || e is IOException)
            {
                pipe.Dispose();
                // Putting this instance back returns the client to Disconnected, so a later
                // TryToConnect can retry with a new pipe.
                Client.State = this;
                return false;
            }
        }

        public bool CanDisconnect() => false;
        public void Disconnect(PipeMessagingClient Client) { }
        public bool IsConnected() => false;
        public void WriteMessage(PipeMessage Message) { }
        public PipeMessage ReadMessage() => null;
        public ConnectionState GetConnectionState() => ConnectionState.Disconnected;
    }

    /// <summary>
    /// While a connection attempt is under way.
    /// </summary>
    internal class TryConnectClientState : IClientConnectionState
    {
        public bool CanTryToConnect() => false;
        public bool TryToConnect(PipeMessagingClient Client) => false;
        public bool CanDisconnect() => false;
        public void Disconnect(PipeMessagingClient Client) { }
        public bool IsConnected() => false;
        public void WriteMessage(PipeMessage Message) { }
        public PipeMessage ReadMessage() => null;
        public ConnectionState GetConnectionState() => ConnectionState.TryConnect;
    }

    /// <summary>
    /// Connected to the server. A broken pipe reads as null and ends the connection.
    /// </summary>
    internal class ConnectedClientState : IClientConnectionState
    {
        private readonly NamedPipeClientStream pipe;
        private volatile bool serverGone;

        public ConnectedClientState(NamedPipeClientStream pipe)
        {
            this.pipe = pipe;
        }

        public bool CanTryToConnect() => false;
        public bool TryToConnect(PipeMessagingClient Client) => false;
        public bool CanDisconnect() => true;

        public void Disconnect(PipeMessagingClient Client)
        {
            // The new Disconnected state holds no pipe; a later TryToConnect creates a fresh
            // stream.
            Client.State = new DisconnectedClientState();
            pipe.Dispose();
        }

        /// <summary>
        /// Combines the flag set by failed reads and writes with the stream's own view of the
        /// connection.
        /// </summary>
        public bool IsConnected() => !serverGone && pipe.IsConnected;

        public void WriteMessage(PipeMessage Message)
        {
            try
            {
                Message.WriteTo(pipe);
            }
            catch (Exception e) when (e is IOException || e is ObjectDisposedException || e is InvalidOperationException)
            {
                // A failed write only sets the flag; the caller learns of it through IsConnected
                // or a null read.
                serverGone = true;
            }
        }

        public PipeMessage ReadMessage()
        {
            try
            {
                PipeMessage message = PipeMessage.ReadFrom(pipe);
                // ReadFrom returns null when the server has closed its end, so a null message also
                // marks the server as gone.
                serverGone = message == null;
                return message;
            }
            catch (Exception e) when (e is IOException || e is ObjectDisposedException || e is InvalidOperationException)
            {
                serverGone = true;
                return null;
            }
        }

        public ConnectionState GetConnectionState() => ConnectionState.Connected;
    }
}
