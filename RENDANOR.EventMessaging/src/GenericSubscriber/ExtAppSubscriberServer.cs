/*
 * Serves buffered aggregator messages to an external application over a named pipe. A caller polls
 * ProvideMessages, which performs one step of a three-state machine per call: wait for a client,
 * read its subscription configuration and subscribe an EventMemory to the aggregator, then answer
 * each GetMessages request with the messages collected since the previous one. A missing,
 * unexpected or closing message drops the connection, unsubscribes and returns to waiting.
 * ConnectedEvent and DisconnectedEvent report these changes with the current EventMemory as
 * sender.
 */
using RENDANOR.PipeMessaging.Server;
using RENDANOR.PipeMessaging;
using System;
using System.Collections.Generic;

namespace RENDANOR.EventMessaging.GenericSubscriber
{
    public class ExtAppSubscriberServer 
    {
        public delegate void ClientConnectedEvent(object sender, EventArgs e);
        public delegate void ClientDisconnectedEvent(object sender, EventArgs e);
        public event ClientConnectedEvent ConnectedEvent;
        public event ClientDisconnectedEvent DisconnectedEvent;

        /// <summary>
        /// Created anew on each successful configuration and null until the first one.
        /// </summary>
        public EventMemory eventMemory;
        private PipeMessagingServer server;
        private EventAggregator eventAggregator;
        private ExtAppSubscriberStateMachine stateMachine = new ExtAppSubscriberStateMachine();
        public ISubscription subscriptionDetails;
        private readonly object locker = new object();

        /// <summary>
        /// The pipe server starts waiting for a client at once, but the client is only noticed when
        /// ProvideMessages polls in the NotConnected state.
        /// </summary>
        public ExtAppSubscriberServer(EventAggregator eventAggregator, string PipeName)
        {
            lock (locker)
            {
                this.server = new PipeMessagingServer(PipeName, false);
                this.eventAggregator = eventAggregator;
                server.WaitForConnection();
            }
        }

        /// <summary>
        /// The same MessageType must be used on every call, because the subscription made during
        /// configuration is undone by Unsubscribe of that type when the connection drops.
        /// </summary>
        public void ProvideMessages<MessageType, SubscriptionDetails>()
        {
            lock(locker)
            {
                switch(stateMachine.CurrentState)
                {
                    case ProcessState.NotConnected:
                        {
                            if (server.ClientIsConnected())
                            {
                                stateMachine.MoveNext(Command.StartConfiguration);
                            }
                            break;
                        }
                    case ProcessState.Configuration:
                        {
                            if(ConfigurationReceived<MessageType, SubscriptionDetails>())
                            {
                                stateMachine.MoveNext(Command.StartTransmission);
                            }
                            else
                            {
                                ConnectionLost<MessageType, SubscriptionDetails>();
                            }
                            break;
                        }
                    case ProcessState.Transmission:
                        {
                            // While transmitting, every poll expects one request, and a poll that
                            // reads no message is handled like a lost connection.
                            if (!TransmissionSuccessful<MessageType, SubscriptionDetails>())
                            {
                                ConnectionLost<MessageType, SubscriptionDetails>();
                            }
                            break;
                        }
                }
            }
        }

        private bool TransmissionSuccessful<MessageType, SubscriptionDetails>()
        {
            lock (locker)
            {
                if (!server.ClientIsConnected())
                {
                    return false;
                }
                PipeMessage message = null;
                server.ReadMessage(out message);
                if (message != null)
                {
                    if (message.MessageText == "GetMessages")
                    {
                        // Reading the messages also clears the memory, so each message is
                        // delivered once. A null result is still answered with a Messages reply
                        // carrying no data, and the session stays open.
                        List<MessageType> messages = eventMemory.GetMessagesAndClearMemory<MessageType>();
                        if (messages != null)
                        {
                            server.WriteMessage(new PipeMessage("Messages", messages));
                            return true;
                        }
                        else
                        {
                            server.WriteMessage(new PipeMessage("Messages", null));
                            return true;
                        }
                    }
                    else if (message.MessageText == "CloseConnection")
                    {
                        // During transmission, CloseConnection gets no reply and ends the session
                        // through ConnectionLost, just as an unknown text does.
                        return false;
                    }
                    else
                    {
                        return false;
                    }
                }
                else
                {
                    return false;
                }
            }
        }

        private bool ConfigurationReceived<MessageType, SubscriptionDetails>()
        {
            lock (locker)
            {
                if (!server.ClientIsConnected())
                {
                    return false;
                }
                PipeMessage message = null;
                server.ReadMessage(out message);
                if (message != null)
                {
                    if (message.MessageText == "Configuration")
                    {
                        // The payload is deserialized as SubscriptionDetails and then cast, so
                        // that type must implement ISubscription or the cast throws.
                        subscriptionDetails = (ISubscription)message.GetData<SubscriptionDetails>(); 
                        eventMemory = new EventMemory(eventAggregator, 10);
                        eventMemory.Subscribe<MessageType>(subscriptionDetails);
                        server.WriteMessage(new PipeMessage("ACK", null));
                        FireConnectedEvent();
                        return true;
                    }
                    else if (message.MessageText == "CloseConnection")
                    {
                            // During configuration, a CloseConnection is acknowledged before the
                            // session ends.
                            server.WriteMessage(new PipeMessage("ACK", null));
                        return false;
                    }
                    else
                    {
                        return false;
                    }
                }
                else
                {
                    return false;
                }
            }
        }

        /// <summary>
        /// The pipe is closed and put back into waiting before the state resets, so the next
        /// NotConnected poll can detect a new client. The ?. covers the case where no configuration
        /// has yet created a memory.
        /// </summary>
        private void ConnectionLost<MessageType, SubscriptionDetails>()
        {
            lock (locker)
            {
                server.Close();
                server.WaitForConnection();
                stateMachine.MoveNext(Command.ConnectionLost);
                eventMemory?.Unsubscribe<MessageType>();
                FireDisconnectedEvent();
            }                
        }

        private void FireConnectedEvent()
        {
            EventArgs e = new EventArgs();
            // Handlers receive the EventMemory, not this server, as sender.
            ConnectedEvent?.Invoke(eventMemory, e);
        }
        private void FireDisconnectedEvent()
        {
            EventArgs e = new EventArgs();
            DisconnectedEvent?.Invoke(eventMemory, e);
        }
    }

    /// <summary>
    /// The allowed moves are NotConnected to Configuration, Configuration to Transmission, and
    /// either of the latter two back to NotConnected on ConnectionLost. Any other state-and-command
    /// pair throws in GetNext.
    /// </summary>
    internal class ExtAppSubscriberStateMachine
    {
        public ProcessState CurrentState { get; private set; }
        private Dictionary<StateTransition, ProcessState> transitions;
        public ExtAppSubscriberStateMachine()
        {
            CurrentState = ProcessState.NotConnected;
            transitions = new Dictionary<StateTransition, ProcessState> {
                { new StateTransition(ProcessState.NotConnected, Command.StartConfiguration), ProcessState.Configuration },
                { new StateTransition(ProcessState.Configuration, Command.ConnectionLost), ProcessState.NotConnected },
                { new StateTransition(ProcessState.Configuration, Command.StartTransmission), ProcessState.Transmission },
                { new StateTransition(ProcessState.Transmission, Command.ConnectionLost), ProcessState.NotConnected }
            };
        }
        /// <summary>
        /// GetNext only looks up the target state, while MoveNext also stores it.
        /// </summary>
        public ProcessState GetNext(Command command)
        {
            StateTransition transition = new StateTransition(CurrentState, command);
            ProcessState nextState;
            if (!transitions.TryGetValue(transition, out nextState))
                throw new Exception("Invalid transition: " + CurrentState.ToString() + " -> " + command.ToString());
            return nextState;
        }
        public ProcessState MoveNext(Command command)
        {
            CurrentState = GetNext(command);
            return CurrentState;
        }
        private class StateTransition
        {
            private readonly ProcessState CurrentState;
            private readonly Command Command;

            public StateTransition(ProcessState currentState, Command command)
            {
                CurrentState = currentState;
                Command = command;
            }

            /// <summary>
            /// Equal state-and-command pairs give equal hashes and compare equal, which lets a
            /// freshly built StateTransition find its entry in the table.
            /// </summary>
            public override int GetHashCode()
            {
                return 17 + 31 * CurrentState.GetHashCode() + 31 * Command.GetHashCode();
            }

            public override bool Equals(object obj)
            {
                StateTransition other = obj as StateTransition;
                return other != null && CurrentState == other.CurrentState && Command == other.Command;
            }
        }
    }

}
