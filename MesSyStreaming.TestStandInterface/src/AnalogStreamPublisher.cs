/*
 * Polls an analog measurement device over TCP and publishes its samples as AnalogMessage events.
 * The device stream is a sequence of 258-byte datasets, each holding 129 big-endian 16-bit channel
 * values. The last channel is expected to carry short.MaxValue as a start marker. Connect opens
 * the socket and starts a 100 ms timer. On each tick, Publish reads every whole dataset already
 * buffered, logs the first dataset whose marker is wrong, and publishes the block. Disconnect
 * stops the timer before closing the socket. All socket access goes through one lock, while the
 * tick counter uses Interlocked.
 */
using RENDANOR.EventMessaging;
using RENDANOR.EventMessaging.GenericSubscriber;
using RENDANOR.TDMS.Writer;
using NLog;
using System;
using System.Linq;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Collections.Generic;

namespace MesSyStreaming.TestStandInterface
{
    public class AnalogStreamPublisher : Publisher, IAutomatedPublisher
    {
        //Logging
        private readonly Logger Logger = LogManager.GetCurrentClassLogger();

        //TCP and thread safety
        private volatile TcpClient tcpClient;
        /// <summary>
        /// Shared by the timer callback, Connect, Disconnect, Publish and the helper checks.
        /// Monitor locks are reentrant, so the nested locks taken on the timer thread do not
        /// deadlock.
        /// </summary>
        private readonly object Lock = new object();
        private string Server;
        private int Port;

        private DateTime LastCall = DateTime.Now;

        //Automation
        private Timer tickTimer;
        /// <summary>
        /// Counts timer ticks, including ticks with no client. It is written with Interlocked
        /// outside the lock and is reported in start-marker error logs.
        /// </summary>
        private long PublisherTicks;

        /// <summary>
        /// Timer period in milliseconds.
        /// </summary>
        private const int TimerPeriod = 100;
        /// <summary>
        /// Connect gives up after this many milliseconds.
        /// </summary>
        private const int ConnectionTimeout = 10000;

        /// <summary>
        /// Channel index 128, the last of these 129, holds the start marker.
        /// </summary>
        private const int numberOfAnalogChannel = 129;
        // 129*2=258 <- Number of bytes in 1 Dataset of 129 channels
        private const int DataSetInBytes = 258;

        public AnalogStreamPublisher(EventAggregator eventAggregator, string server, int port)
            : base(eventAggregator)
        {
            Server = server;
            Port = port;
        }

        //Timer to start publishing.
        private void TickEvent(Object args)
        {
            lock (Lock)
            {
                Logger.Info("AnalogStreamPublisher: TickEvent.");
                if (tcpClient != null)
                {
                    Publish();
                }
            }
            // Counted even when the client is null and nothing was published.
            Interlocked.Increment(ref PublisherTicks);
        }
        #region IAutomatedPublisher implementation
        public void Connect()
        {
            lock (Lock)
            {
                tcpClient = new TcpClient();
                tcpClient.ReceiveBufferSize = 33554432; //2^25=33554432=32MB
                tcpClient.NoDelay = true;
                try
                {
                    // Wait returns false on timeout, and throws if the connect task itself faults.
                    // Both cases reach the catch below.
                    if (!tcpClient.ConnectAsync(Server, Port).Wait(ConnectionTimeout))
                    {
                        throw new Exception("AnalogStreamPublisher: Failed to connect device.");
                    }
                }
                catch
                {
                    // A client that could not connect is closed and not kept.
                    tcpClient.Close();
                    tcpClient = null;
                    throw;
                }
                Logger.Info("AnalogStreamPublisher: Device connected.");
                // A backlog this large is read in whole datasets right after connecting. The
                // returned samples are discarded, so they are never published.
                if (tcpClient.Available >= 10000)
                {
                    Logger.Info("AnalogStreamPublisher: Warning: Available bytes = " + tcpClient.Available.ToString());
                    ReadMessage();
                }
                // Due time 0 fires the first tick at once. Because Connect still holds the lock,
                // that tick waits until Connect returns. The state argument is ignored by
                // TickEvent.
                tickTimer = new Timer(TickEvent, "dummyEventArgs", 0, TimerPeriod);
            }
        }

        public void Disconnect()
        {
            lock (Lock)
            {
                if (tickTimer != null)
                {
                    // Stops further callbacks before disposing. A tick already waiting on the lock
                    // later sees tcpClient as null and skips Publish.
                    tickTimer.Change(-1, -1);
                    tickTimer.Dispose();
                    tickTimer = null;
                }
                if (tcpClient != null)
                {
                    tcpClient.Close();
                    Logger.Info("AnalogStreamPublisher: Device disconnected.");
                    tcpClient = null;
                    // The sleep happens while the lock is still held, so a Connect issued
                    // meanwhile waits at least 300 ms.
                    Thread.Sleep(300);
                    Logger.Info("AnalogStreamPublisher: Workaround: Wait 300ms.");
                }
            }
        }
        #endregion

        private void Publish()
        {
            lock (Lock)
            {
                try
                {
                    // A dropped connection throws, and the catch below only logs it. The timer
                    // keeps firing and logs the same error on every tick until Disconnect.
                    if (IsNotConnected(tcpClient, Lock))
                    {
                        throw new Exception("AnalogStreamPublisher: Publisher lost connection.");
                    }
                    // Nothing is read until at least one complete dataset of 258 bytes is
                    // buffered. Anything smaller stays in the socket for a later tick.
                    if (IsConnectedAndCanRead(tcpClient, Lock) && (tcpClient.Available >= DataSetInBytes))
                    {
                        short[] TcpMessageAsShort = ReadMessage();
                        // For example, 1032 bytes give 516 shorts, and 516 / 129 = 4 datasets.
                        int numberOfDataSets = TcpMessageAsShort.Length / numberOfAnalogChannel;
                        LogStartIdentifierInvalid(numberOfDataSets, TcpMessageAsShort);
                        EventAggregatorMessage Message = new AnalogMessage(TcpMessageAsShort, TdmsSupportedDataTypes.Double, new AnalogDevicePublicationDetails(Server, Port, numberOfDataSets, numberOfAnalogChannel));
                        PublishMessage(Message);
                        Logger.Info("AnalogStreamPublisher: Publish. Datasets: " + numberOfDataSets.ToString());
                    }
                    else
                    {
                        Logger.Info("AnalogStreamPublisher: Could not publish. Data available:" + tcpClient.Available.ToString()+ "  tcpCanRead:" + tcpClient.GetStream().CanRead.ToString()+ "  tcpConnected:"+tcpClient.Connected.ToString());
                    }
                    return;
                }
                catch (Exception e)
                {
                    Logger.Error(e);
                    return;
                }
            }
        }

        private short[] ReadMessage()
        {
            //IMPORTANT: Due to missing syncronisation we have to read in data sets.
            int numberOfMessageBytesToRead = (tcpClient.Available / DataSetInBytes) * DataSetInBytes;
            byte[] BytesReadInMessage = new byte[numberOfMessageBytesToRead];
            tcpClient.GetStream().Read(BytesReadInMessage, 0, numberOfMessageBytesToRead);
            return ByteArrayToShort(BytesReadInMessage);
        }
        
        private short[] ReadMessageWithSync()
        {

            short[] TcpMessageAsShort = ByteArrayToShort(ReadSingleDataSet());

            // Only the first dataset is checked. If its marker is present, the rest of the buffer
            // is read in whole datasets and appended.
            if (TcpMessageAsShort[128]==short.MaxValue)
            {
                List<short> Message = new List<short>();
                Message.AddRange(TcpMessageAsShort);
                Message.AddRange(ReadMessage());
                return Message.ToArray();
            }
            else
            {
                // Misaligned: the dataset just read is dropped, and the stream is skipped up to
                // and including the next marker value before reading whole datasets.
                SynchDataStream();
                Logger.Info("AnalogStreamPublisher: Synced TCP stream.");
                return ReadMessage();
                
            }
        }
        private void SynchDataStream()
        {
            // Consumes two bytes per pass until a value equals short.MaxValue. The next byte read
            // is then treated as the start of a dataset.
            do
            {
             //here we read 16 bit
            } while (!(ReadShortFromStream() == short.MaxValue));
            
        }

        private short ReadShortFromStream()
        {
            byte[] BytesReadInMessage = new byte[2];
            tcpClient.GetStream().Read(BytesReadInMessage, 0, 2);
            // Same big-endian order as ByteArrayToShort: the first byte is the high byte.
            return (short)((BytesReadInMessage[1] | (BytesReadInMessage[0] << 8)));

        }
        private byte[] ReadSingleDataSet()
        {
            byte []BytesReadInMessage = new byte[DataSetInBytes];
            tcpClient.GetStream().Read(BytesReadInMessage, 0, BytesReadInMessage.Length);
            return BytesReadInMessage;

        }

        #region helpermethods
        private bool IsConnectedAndCanRead(TcpClient tcpClient, object Lock)
        {
            lock (Lock)
            {
                return (tcpClient.Connected && tcpClient.GetStream().CanRead);
            }
        }
        private bool IsNotConnected(TcpClient tcpClient, object Lock)
        {
            lock (Lock)
            {
                return !tcpClient.Connected;
            }
        }

        private void LogStartIdentifierInvalid(int numberOfDataSets, short[] TcpMessageAsShort)
        {

            // NumberOfCycles is the index of the first dataset whose marker is wrong.
            if (MessageStartIdentifierInvalid(numberOfDataSets, TcpMessageAsShort, out int NumberOfCycles)) 
            {
                StringBuilder errorSB = new StringBuilder();
                errorSB.Append("PublisherError: " + Environment.NewLine);
                errorSB.Append("TimeStamp: " + DateTime.Now.ToString("HH:mm:ss,ffff") + Environment.NewLine);
                errorSB.Append("NumberOfDataSets: " + numberOfDataSets.ToString() + Environment.NewLine);
                errorSB.Append("FirstViolation: " + NumberOfCycles.ToString() + Environment.NewLine);
                errorSB.Append("PublicationCounter: " + PublisherTicks.ToString() + Environment.NewLine);
                Logger.Error(new Exception("AnalogStreamPublisher: StartIdentifierInvalid"), errorSB.ToString());
                errorSB.Clear();
            }
        }

        /// <summary>
        /// Returns true at the first dataset whose channel 128 is not short.MaxValue. For example,
        /// with markers [MaxValue, MaxValue, 0] it returns true with NumberOfCycles 2. If every
        /// marker matches, the loop ends with false and NumberOfCycles is the last index. With zero
        /// datasets the loop never runs, so the result is true with index 0.
        /// </summary>
        private bool MessageStartIdentifierInvalid(int numberOfDataSets, short[] TcpMessageAsShort, out int NumberOfCycles)
        {
            bool Invalid = true;
            NumberOfCycles = 0;
            var channelStartIdentifiers = GetChannelDataFromTcpMessage(TcpMessageAsShort, 128, numberOfDataSets);
            for (int i = 0; i < channelStartIdentifiers.Length; i++)
            {
                Invalid = channelStartIdentifiers[i] != short.MaxValue;
                NumberOfCycles = i;
                if (Invalid)
                    break;
            }
            return Invalid;
        }
        private short[] ByteArrayToShort(byte[] ByteArray)
        {
            //Copy ByteArray into short array.
            int NumberOfShortValues = ByteArray.Length / 2;
            short[] ShortArray = new short[NumberOfShortValues];
            for (int i = 0; i < NumberOfShortValues; i++)
            {
                int byteIndex = 2 * i;
                // For example, bytes 0x7F and 0xFF become 0x7FFF, which is short.MaxValue, the
                // start marker.
                ShortArray[i] = (short)(ByteArray[byteIndex + 1] | (ByteArray[byteIndex] << 8));
            }
            return ShortArray;
        }

        private short[] GetChannelDataFromTcpMessage(short[] TcpMessage, int ChannelNumber, int NumberOfDataSets)
        {
            //Extract Channel from Message
            List<short> channelData = new List<short>();
            for (int cycle = 0; cycle < NumberOfDataSets; cycle++)
            {
                // Datasets are laid out back to back. For example, cycle 2, channel 128 reads
                // index 2 * 129 + 128 = 386.
                channelData.Add(TcpMessage[cycle * numberOfAnalogChannel + ChannelNumber]);
            }
            return channelData.ToArray();
        }
        #endregion

        #region ISubscriber Implementation

        /// <summary>
        /// Matches on IP address only; the port is not compared. Any subscription type other than
        /// AnalogChannelSubscription throws InvalidCastException instead of returning false.
        /// </summary>
        public bool SubscriptionMatches(Object Subscription)
        {
            lock (Lock)
            {
                bool receivedIpMatches = false;
                if (Subscription is AnalogChannelSubscription)
                {
                    foreach (var subscribedSource in (Subscription as AnalogChannelSubscription).subscribedSources)
                    {
                        receivedIpMatches = subscribedSource.IpAddress == Server;
                        if (receivedIpMatches)
                        { break; }
                    }
                }
                else
                {
                    throw new InvalidCastException();
                }
                return receivedIpMatches;
            }
        }
        #endregion

        public long GetPublisherTicks()
        {
            // Interlocked.Read keeps the 64-bit read consistent with the Interlocked.Increment on
            // the timer thread.
            return Interlocked.Read(ref PublisherTicks);
        }
    }
}
