/*
 * These are the three states of PipeMessagingServer. Disconnected creates the server pipe, starts
 * an asynchronous wait for a client and moves to WaitForConnection at once; a continuation moves
 * to Connected when a client arrives. Closing from either open state disposes the pipe and returns
 * to Disconnected. Connected reads and writes the shared Server.Pipe. After a failure or a closed
 * pipe it reports the client as gone, but the state stays Connected until Close is called.
 */
using System;
using System.IO;
using System.IO.Pipes;
using System.Threading.Tasks;

namespace RENDANOR.PipeMessaging.Server
{
    /// <summary>
    /// No pipe is open: the server can only start waiting.
    /// </summary>
    internal class DisconnectedServerState : IServerConnectionState
    {
        public bool CanWaitForConnection() => true;

        /// <summary>
        /// Opens the pipe and returns at once; the state moves to Connected when a client comes.
        /// </summary>
        public void WaitForConnection(PipeMessagingServer Server)
        {
            // MaxNumberOfServerInstances is 1 unless the server was built to allow several
            // instances on the same name.
            Server.Pipe = new NamedPipeServerStream(Server.PipeName, PipeDirection.InOut, Server.MaxNumberOfServerInstances, PipeTransmissionMode.Byte, PipeOptions.Asynchronous);
            var waiting = new WaitForConnectionServerState();
            Server.State = waiting;
            // The begin and end delegates bind to this stream, whatever Server.Pipe holds later.
            NamedPipeServerStream pipe = Server.Pipe;
            Task.Factory.FromAsync(pipe.BeginWaitForConnection, pipe.EndWaitForConnection, null).ContinueWith(task =>
            {
                lock (Server.Locker)
                {
                    // Comparing against this waiting instance keeps a Close or a newer wait that
                    // happened in the meantime from being overwritten by Connected. A wait that
                    // ended because the pipe was disposed does not run to completion, so it
                    // changes nothing.
                    if (task.Status == TaskStatus.RanToCompletion && Server.State == waiting)
                    {
                        Server.State = new ConnectedServerState();
                    }
                }
            });
        }

        public bool CanClose() => false;
        public void Close(PipeMessagingServer Server) { }
        public bool ClientIsConnected() => false;
        public void WriteMessage(PipeMessagingServer Server, PipeMessage Message) { }
        public PipeMessage ReadMessage(PipeMessagingServer Server) => null;
        public ConnectionState GetConnectionState() => ConnectionState.Disconnected;
    }

    /// <summary>
    /// The pipe is open and no client has come yet.
    /// </summary>
    internal class WaitForConnectionServerState : IServerConnectionState
    {
        public bool CanWaitForConnection() => false;
        public void WaitForConnection(PipeMessagingServer Server) { }
        public bool CanClose() => true;
        /// <summary>
        /// Disposing the pipe ends the pending wait, and its continuation then leaves the new state
        /// alone.
        /// </summary>
        public void Close(PipeMessagingServer Server) => ConnectedServerState.ClosePipe(Server);
        public bool ClientIsConnected() => false;
        public void WriteMessage(PipeMessagingServer Server, PipeMessage Message) { }
        public PipeMessage ReadMessage(PipeMessagingServer Server) => null;
        public ConnectionState GetConnectionState() => ConnectionState.WaitForConnection;
    }

    /// <summary>
    /// A client is connected. A broken pipe reads as null and writes nothing.
    /// </summary>
    internal class ConnectedServerState : IServerConnectionState
    {
        private volatile bool clientGone;

        public bool CanWaitForConnection() => false;
        public void WaitForConnection(PipeMessagingServer Server) { }
        public bool CanClose() => true;
        public void Close(PipeMessagingServer Server) => ClosePipe(Server);
        public bool ClientIsConnected() => !clientGone;

        public void WriteMessage(PipeMessagingServer Server, PipeMessage Message)
        {
            try
            {
                Message.WriteTo(Server.Pipe);
            }
            catch (Exception e) when (e is IOException || e is ObjectDisposedException || e is InvalidOperationException)
            {
                // The write is dropped and only the flag records the loss; ClientIsConnected then
                // reports false.
                clientGone = true;
            }
        }

        public PipeMessage ReadMessage(PipeMessagingServer Server)
        {
            try
            {
                PipeMessage message = PipeMessage.ReadFrom(Server.Pipe);
                // ReadFrom returns null when the client has closed its end, so a null message also
                // marks the client as gone.
                clientGone = message == null;
                return message;
            }
            catch (Exception e) when (e is IOException || e is ObjectDisposedException || e is InvalidOperationException)
            {
                clientGone = true;
                return null;
            }
        }

        public ConnectionState GetConnectionState() => ConnectionState.Connected;

        internal static void ClosePipe(PipeMessagingServer Server)
        {
            // The state is replaced first, so the continuation of a pending wait no longer finds
            // its waiting instance current.
            Server.State = new DisconnectedServerState();
            Server.Pipe?.Dispose();
            // Clearing the reference means a second Close, or a new wait, never touches the
            // disposed stream.
            Server.Pipe = null;
        }
    }
}
