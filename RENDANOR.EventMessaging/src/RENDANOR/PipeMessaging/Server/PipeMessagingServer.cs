using System.IO.Pipes;

namespace RENDANOR.PipeMessaging.Server
{
    /// <summary>
    /// The server end of a named pipe. What each call does depends on the connection state.
    /// WaitForConnection returns at once; ClientIsConnected tells when a client has come.
    /// </summary>
    public class PipeMessagingServer
    {
        private IServerConnectionState state = new DisconnectedServerState();

        internal string PipeName { get; }
        internal int MaxNumberOfServerInstances { get; }
        internal NamedPipeServerStream Pipe { get; set; }
        internal readonly object Locker = new object();

        /// <param name="allowMultipleInstances">Whether more server instances may serve the same
        /// pipe name at the same time.</param>
        public PipeMessagingServer(string pipeName, bool allowMultipleInstances)
        {
            PipeName = pipeName;
            MaxNumberOfServerInstances = allowMultipleInstances ? NamedPipeServerStream.MaxAllowedServerInstances : 1;
        }

        internal IServerConnectionState State
        {
            get { lock (Locker) { return state; } }
            set { lock (Locker) { state = value; } }
        }

        public void WaitForConnection()
        {
            if (State.CanWaitForConnection())
            {
                State.WaitForConnection(this);
            }
        }

        public void Close()
        {
            if (State.CanClose())
            {
                State.Close(this);
            }
        }

        public bool ClientIsConnected() => State.ClientIsConnected();

        public void WriteMessage(PipeMessage Message) => State.WriteMessage(this, Message);

        /// <summary>
        /// Blocks until a message arrives; null when no client is connected or it has gone.
        /// </summary>
        public void ReadMessage(out PipeMessage Message)
        {
            Message = State.ReadMessage(this);
        }

        public ConnectionState GetConnectionState() => State.GetConnectionState();
    }
}
