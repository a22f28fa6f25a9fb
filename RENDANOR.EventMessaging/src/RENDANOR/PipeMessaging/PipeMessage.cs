using System;
using System.IO;
using System.Text;
using Newtonsoft.Json;

namespace RENDANOR.PipeMessaging
{
    /// <summary>
    /// A text with data carried as JSON. On the pipe a message is a 4-byte length followed by the
    /// message itself as UTF-8 JSON.
    /// </summary>
    public class PipeMessage
    {
        public string MessageText { get; set; }

        /// <summary>
        /// The data as JSON text.
        /// </summary>
        public string Data { get; set; }

        public PipeMessage()
        {
        }

        public PipeMessage(string messageText, object data)
        {
            MessageText = messageText;
            Data = JsonConvert.SerializeObject(data);
        }

        public T GetData<T>(params JsonConverter[] converters)
        {
            return JsonConvert.DeserializeObject<T>(Data, converters);
        }

        internal void WriteTo(Stream stream)
        {
            byte[] bytes = Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(this));
            stream.Write(BitConverter.GetBytes(bytes.Length), 0, 4);
            stream.Write(bytes, 0, bytes.Length);
            stream.Flush();
        }

        /// <summary>
        /// Blocks until a whole message has arrived; null when the other side has closed the pipe.
        /// </summary>
        internal static PipeMessage ReadFrom(Stream stream)
        {
            byte[] length = ReadExactly(stream, 4);
            byte[] bytes = length == null ? null : ReadExactly(stream, BitConverter.ToInt32(length, 0));
            return bytes == null ? null : JsonConvert.DeserializeObject<PipeMessage>(Encoding.UTF8.GetString(bytes));
        }

        private static byte[] ReadExactly(Stream stream, int count)
        {
            byte[] buffer = new byte[count];
            int offset = 0;
            while (offset < count)
            {
                int read = stream.Read(buffer, offset, count - offset);
                if (read <= 0)
                {
                    return null;
                }
                offset += read;
            }
            return buffer;
        }
    }
}
