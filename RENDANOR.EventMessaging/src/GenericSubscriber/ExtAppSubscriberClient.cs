using RENDANOR.PipeMessaging;
using RENDANOR.PipeMessaging.Client;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace RENDANOR.EventMessaging.GenericSubscriber
{
    /// <summary>
    /// The external application's side of ExtAppSubscriberServer's protocol: "Configuration"
    /// with the subscription (answered "ACK"), then "GetMessages" (answered "Messages" with what
    /// was published since the last request), and "CloseConnection" at the end.
    /// </summary>
    public class ExtAppSubscriberClient
    {
        private readonly PipeMessagingClient client;

        public ExtAppSubscriberClient(string pipeName)
        {
            client = new PipeMessagingClient(pipeName);
        }

        public bool ConnectedToServer()
        {
            return client.IsConnected();
        }

        /// <summary>
        /// Connects and sends the subscription; true once the server has acknowledged it.
        /// </summary>
        public bool TryToConnect(string streamIdentifier, ISubscription subscription)
        {
            if (!client.TryToConnect())
            {
                return false;
            }
            client.WriteMessage(new PipeMessage("Configuration", subscription));
            if (client.ReadMessage()?.MessageText == "ACK")
            {
                return true;
            }
            client.Disconnect();
            return false;
        }

        public void Disconnect()
        {
            client.WriteMessage(new PipeMessage("CloseConnection", null));
            client.Disconnect();
        }

        /// <summary>
        /// Fetches the messages published since the last call and gives them as a JSON array, with
        /// their publication details read as TPublication. False when the server does not answer.
        /// </summary>
        public bool GetMessages<TMessage, TPublication>(out string messages)
        {
            messages = "[]";
            client.WriteMessage(new PipeMessage("GetMessages", null));
            PipeMessage reply = client.ReadMessage();
            if (reply?.MessageText != "Messages")
            {
                return false;
            }
            List<TMessage> received = reply.GetData<List<TMessage>>(new PublicationDetailsConverter<TPublication>());
            messages = JsonConvert.SerializeObject(received ?? new List<TMessage>());
            return true;
        }

        /// <summary>
        /// Reads IPublicationDetails, an interface, as the concrete type TPublication.
        /// </summary>
        private class PublicationDetailsConverter<TPublication> : JsonConverter
        {
            public override bool CanWrite => false;

            public override bool CanConvert(Type objectType) => objectType == typeof(IPublicationDetails);

            public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
            {
                return serializer.Deserialize<TPublication>(reader);
            }

            public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
            {
                throw new NotSupportedException();
            }
        }
    }
}
