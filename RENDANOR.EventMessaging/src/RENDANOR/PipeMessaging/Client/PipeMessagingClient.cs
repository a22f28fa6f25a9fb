namespace RENDANOR.PipeMessaging.Client
{
    /// <summary>
    /// The client end of a named pipe on this machine. What each call does depends on the
    /// connection state.
    /// </summary>
    public class PipeMessagingClient
    {
        internal string PipeName { get; }
        internal IClientConnectionState State { get; set; } = new DisconnectedClientState();

        /// <summary>
        /// How long TryToConnect waits for the server, in milliseconds.
        /// </summary>
        internal const int ConnectTimeout = 2000;

        public PipeMessagingClient(string pipeName)
        {
            PipeName = pipeName;
        }

        public bool TryToConnect() => State.CanTryToConnect() && State.TryToConnect(this);

        public void Disconnect()
        {
            if (State.CanDisconnect())
            {
                State.Disconnect(this);
            }
        }

        public bool IsConnected() => State.IsConnected();

        public void WriteMessage(PipeMessage Message) => State.WriteMessage(Message);

        /// <summary>
        /// Blocks until a message arrives; null when not connected or the server has gone.
        /// </summary>
        public PipeMessage ReadMessage() => State.ReadMessage();

        public ConnectionState GetConnectionState() => State.GetConnectionState();
    }
}
