/*
 * Reads length-prefixed packets from a TCP device and publishes each measurement packet as a
 * MesSyCanLinMessage. Connect opens the socket and starts a timer that calls TickEvent every 100
 * ms. Each tick runs Publish, which reads as many whole packets as have arrived. When a body has
 * not fully arrived, the header, body length and partly filled stream stay in fields, and the next
 * tick finishes that packet. One lock object guards the socket, the timer and the packet state
 * across ticks, Connect and Disconnect.
 */
using System;
using System.Net.Sockets;
using System.Threading;

using RENDANOR.EventMessaging;

using NLog;

namespace MesSyStreaming.TestStandInterface
{
    public class MesSyCanLinPublisherAutom : Publisher, IAutomatedPublisher
    {
        /// <summary>
        /// Null after a failed Connect or a Disconnect; TickEvent checks for that before
        /// publishing.
        /// </summary>
        System.Net.Sockets.TcpClient tcpClient = new TcpClient();
        System.Net.Sockets.NetworkStream networkStream;
        System.Threading.Timer tickTimer;

        private const int TimerPeriod = 100;
        private const int timeout = 10000;
        private readonly string server;
        private readonly int port;
        /// <summary>
        /// Counts timer ticks; it is changed and read only through Interlocked, so
        /// GetPublisherTicks needs no lock.
        /// </summary>
        private long PublisherTicks;

        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        private readonly object lockingObject = new object();

        /// <summary>
        /// True while the current packet's header has been read but its body has not fully arrived.
        /// </summary>
        private bool publicationDelayed = false;

        /// <summary>
        /// These four fields keep a partly received packet between ticks.
        /// </summary>
        byte[] header;
        int numberOfBytesToRead;
        byte[] dataBuffer;
        System.IO.MemoryStream stream;
        
        public MesSyCanLinPublisherAutom(EventAggregator eventAggregator, string server, int port) : base(eventAggregator)
        {
            this.server = server;
            this.port = port;
        }

        #region ITick
        private void TickEvent(object args)
        {
            // Publish takes the same lock again; C# locks are re-entrant on one thread, so this
            // does not block.
            lock (lockingObject)
            {
                Logger.Info("MesSyCanLinPublisherAutom: TickEvent.");

                if (tcpClient != null)
                {
                    // An exception must not leave the timer callback, or it ends the process.
                    try { Publish(); }
                    catch (Exception e) { Logger.Error(e); }
                }
            }
            // Counted on every tick, whether or not anything was published.
            Interlocked.Increment(ref PublisherTicks);
        }
        #endregion

        #region Connect
        public void Connect()
        {
            lock (lockingObject)
            {
                // After a Disconnect the client is gone: connecting again takes a new one and starts
                // at a packet header.
                if (tcpClient == null) { tcpClient = new TcpClient(); }
                publicationDelayed = false;
                try
                {
                    // Waits up to 10 seconds; a timeout or socket error closes the client, sets it
                    // to null and rethrows.
                    if (!tcpClient.ConnectAsync(server, port).Wait(timeout))
                    {
                        throw new Exception("MesSyCanLinPublisherAutom: Failed to connect.");
                    }
                }
                catch
                {
                    tcpClient.Close();
                    tcpClient = null;
                    throw;
                }
                Logger.Info("MesSyCanLinPublisherAutom: Device connected.");

                tcpClient.ReceiveBufferSize = 32 * 1024 * 1024;
                networkStream = tcpClient.GetStream();
                // A blocking read throws after 100 ms, which TickEvent catches and logs.
                networkStream.ReadTimeout = TimerPeriod;

                // The first tick comes after 100 ms, then one every 100 ms until Disconnect.
                tickTimer = new Timer(TickEvent, tcpClient, TimerPeriod, TimerPeriod);
            }
        }
        #endregion

        #region Disconnect
        public void Disconnect()
        {
            lock (lockingObject)
            {
                if (tickTimer != null)
                {
                    // The timer is stopped before the client is dropped, so a tick still waiting
                    // for the lock finds a null client and does nothing.
                    tickTimer.Change(Timeout.Infinite, Timeout.Infinite);
                    tickTimer.Dispose();
                    tickTimer = null;
                }
                if (tcpClient != null)
                {
                    tcpClient.Close();
                    Logger.Info("MesSyCanLinPublisherAutom: Device disconnected.");
                    tcpClient = null;
                }

                if (stream != null)
                {
                    stream.Close();
                    stream.Dispose();
                }
            }
        }
        #endregion

        #region Publish logic
        private void Publish()
        {
            lock (lockingObject)
            {
                // 11-byte header: 2 size bytes, then three 3-byte fields. Byte 2 is the
                // microcontroller index, byte 3 the packet type, and the high nibble of byte 5 the
                // streaming source.
                int headerLength = 2 + 3 + 3 + 3;
                int lengthOfSize = 2;

                // While the socket reports itself disconnected, every tick logs the lost
                // connection again; nothing here reconnects.
                if (tcpClient.Connected)
                { 
                    // Needs more than headerLength bytes waiting, so a header read is not cut
                    // short by a partial arrival; a delayed packet waits for its body only.
                    while (tcpClient.Connected && networkStream.DataAvailable && networkStream.CanRead && tcpClient.Available > (publicationDelayed ? 0 : headerLength))
                    {
                        if (publicationDelayed == false)
                        {
                            stream = new System.IO.MemoryStream();

                            header = new byte[headerLength];
                            networkStream.Read(header, 0, headerLength);
                            stream.Write(header, 0, headerLength);

                            // Big-endian size counting the bytes after the two size bytes: 0x00
                            // 0x19 gives 25, so the body is 25 - 9 = 16 bytes and the message
                            // holds 27.
                            int size = header[0] * 256 + header[1];
                            numberOfBytesToRead = size - (headerLength - lengthOfSize);

                            // A size below 9 is logged and the loop goes on, reading the next 11
                            // bytes as a new header.
                            if (numberOfBytesToRead < 0)
                            {
                                Logger.Error(new Exception("MesSyCanLinPublisherAutom: Invalid package size."));
                                stream.Close();
                                stream.Dispose();
                                continue;
                            }
                        }


                        // On a delayed packet this compares against the body length saved on an
                        // earlier tick.
                        if (tcpClient.Available >= numberOfBytesToRead)
                        { 
                            if (header[3] == (byte)'m') //measurement packages
                            {
                                dataBuffer = new byte[131072];
                                int microControllerIndex = header[2];
                                // For example, byte 5 = 0x3A gives source 3.
                                int streamingSource = (header[5] & 0xf0) >> 4;

                                networkStream.Read(dataBuffer, 0, numberOfBytesToRead);
                                stream.Write(dataBuffer, 0, numberOfBytesToRead);

                                // Data is the whole packet, header included, copied out of the
                                // stream.
                                EventAggregatorMessage publisherMsg = new MesSyCanLinMessage(new System.Collections.Generic.List<byte>(stream.ToArray()), new MesSyCanLinPublicationDetails(server, microControllerIndex, streamingSource));

                                PublishMessage(publisherMsg);
                                Logger.Info("MesSyCanLinPublisherAutom: Published.");

                                publicationDelayed = false;
                                stream.Close();
                                stream.Dispose();
                            }
                            else
                            {
                                Logger.Error(new Exception("MesSyCanLinPublisherAutom: Identifyer Error."));
                                // The body is skipped, so the next packet starts at its header.
                                networkStream.Read(new byte[numberOfBytesToRead], 0, numberOfBytesToRead);
                                publicationDelayed = false;
                                stream.Close();
                                stream.Dispose();
                            }

                        }
                        else
                        {
                            // Keeps the header, size and stream for the next tick; the break
                            // leaves the rest of the data unread until then.
                            publicationDelayed = true;
                            Logger.Info("MesSyCanLinPublisherAutom: Publication delayed.");
                            break;
                        }
                    }    

                }
                else
                { 
                    Logger.Error(new Exception("MesSyCanLinPublisherAutom: Publisher lost connection."));
                }
            }
        }
        #endregion

        public long GetPublisherTicks()
        {
            return Interlocked.Read(ref PublisherTicks);
        }
    }
}
