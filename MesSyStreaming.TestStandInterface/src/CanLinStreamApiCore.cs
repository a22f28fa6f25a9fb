/*
 * Sets up CAN/LIN streams and timed traces on the process-wide EventAggregator and
 * PublisherSubscriberManager, and serves the station panel pipe. Each entry point builds a
 * converter and a subscriber (a file streamer, an event tracer, or the panel's event memory) and
 * registers it under a stream identifier. It then adds one publisher per subscribed device so that
 * data starts flowing to that subscriber. Flat per-source arrays are regrouped into devices by IP
 * address before subscribing. Every path registers the subscriber first and the publishers second,
 * and the manager shares publishers across streams by key.
 */
using System.Threading;
using System;
using RENDANOR.EventMessaging;
using RENDANOR.EventMessaging.GenericSubscriber;
using System.Collections.Generic;
using System.Linq;
using RENDANOR.TDMS.Writer;

namespace MesSyStreaming.TestStandInterface
{
    public class CanLinStreamApiCore
    {
        /// <summary>
        /// One-shot timer that drives the station panel poll. Only the instance that created the
        /// pipe server sets it; every other instance leaves it null.
        /// </summary>
        private System.Threading.Timer tickTimer;

        private static readonly NLog.Logger Logger = NLog.LogManager.GetCurrentClassLogger();


        private readonly EventAggregator eventAggregator = EventAggregatorSingleton.Instance;

        private readonly PublisherSubscriberManager manager = PublisherSubscriberManagerSingleton.Instance;


        // ###################################################################################################

        private static ExtAppSubscriberServer stationPanelServer;
        /// <summary>
        /// Guards the check-and-create of the static server, so two cores built at the same moment
        /// cannot both create a pipe server.
        /// </summary>
        private static readonly object stationPanelLock = new object();

        /// <summary>
        /// The first core serves the station panel over its pipe, once per process: a connected
        /// panel gets the CAN/LIN messages of its subscription. The timer is re-armed after each
        /// poll, because a poll waits for the panel's next request; a failing poll (a panel's
        /// device that cannot be connected, say) is logged, and the host goes on.
        /// </summary>
        public CanLinStreamApiCore()
        {
            lock (stationPanelLock)
            {
                // A later core returns here before wiring events or starting a timer. Only the
                // first instance's handlers react to panel connects, and its tickTimer is the only
                // one.
                if (stationPanelServer != null) { return; }
                stationPanelServer = new ExtAppSubscriberServer(eventAggregator, "MesSy.StationPanel.Pipe");
            }
            stationPanelServer.ConnectedEvent += StationPanelClientConnected;
            stationPanelServer.DisconnectedEvent += StationPanelClientDisconnected;
            // A due time of 100 ms with an infinite period fires the callback once. The callback
            // re-arms itself, so two polls never run at the same time, even when one blocks.
            tickTimer = new Timer(state =>
            {
                try { stationPanelServer.ProvideMessages<MesSyCanLinMessage, MesSyCanLinSubscriptionDetails>(); }
                catch (Exception e) { Logger.Error(e, "Station panel request failed."); }
                // The null-conditional skips re-arming once the finalizer has cleared the field.
                tickTimer?.Change(100, Timeout.Infinite);
            }, null, 100, Timeout.Infinite);
        }

        ~CanLinStreamApiCore()
        {
            if (tickTimer != null)
            {
                // Change(-1, -1) stops further callbacks before Dispose. Clearing the field makes
                // a callback that is already running skip its re-arm.
                tickTimer.Change(-1, -1);
                tickTimer.Dispose();
                tickTimer = null;
            }
        }

        // --------------------------------------------------------------------------------------------------


        public string DummyCommand()
        {
            // Returns a fixed string and touches no state.
            return "CanLinStreamApi";
        }
                               
        /// <summary>
        /// Streams to an ASCII file with no time limit. The converter follows
        /// fileProperties.fileFormat, the file strategy gets the path and the byte limit, and the
        /// FileStreamer becomes the subscriber under StreamIdentifyer. A stream id already in use
        /// is replaced, because AddSubscriber removes the old entry first.
        /// </summary>
        public void StartStreaming(string StreamIdentifyer, MesSyCanLinSubscriptionDetails SubscriptionDetails, List<XnetFrame> conversionFrames, AsciiFileProperties fileProperties)
        {
            // create Subscriber

            IFileTypeStrategy asciiTypeStrategy = new AsciiFileTypeStrategy(GetConverter((FileFormat)fileProperties.fileFormat, conversionFrames), SubscriptionDetails, fileProperties.filePath, fileProperties.maxFileSize);
            FileStreamer fileStreamer = new FileStreamer(eventAggregator, asciiTypeStrategy);

            SubscriberComposite streamAndSubscriptionDetails = new SubscriberComposite(StreamIdentifyer, fileStreamer, SubscriptionDetails);

            manager.AddSubscriber(streamAndSubscriptionDetails);

            // Publishers are added for the devices of the subscription the composite holds.
            // Devices that already have a publisher keep it.
            AddPublisher(streamAndSubscriptionDetails.GetSubscription<MesSyCanLinSubscriptionDetails>());

        }

        /// <summary>
        /// Only RawSpiDebugStream selects the debug converter, which takes no frames. Every other
        /// value, including an int that matches no FileFormat member, gets the DBC converter built
        /// from the frames.
        /// </summary>
        private static IAsciiConverter GetConverter(FileFormat fileFormat, List<XnetFrame> frames)
        {
            IAsciiConverter converter;
            if (fileFormat == FileFormat.RawSpiDebugStream) { converter = new CanDebugAsciiConverter(); }
            else { converter = new CanDbcAsciiConverter(frames); }
            return converter;
        }

        /// <summary>
        /// Adds one publisher per device IP, keyed as IP + "_CanLin", so IP A gives "A_CanLin". The
        /// manager skips keys it already holds, so two streams on the same device share the first
        /// publisher, and a different port in the second subscription is not used.
        /// </summary>
        public void AddPublisher(MesSyCanLinSubscriptionDetails subscriptionDetails)
        {
            IEnumerator<SubscribedDevice> DeviceEnumerator = subscriptionDetails.SubscribedDevices.GetEnumerator();
            while (DeviceEnumerator.MoveNext())
            {
                manager.AddPublisher(DeviceEnumerator.Current.IpAddress + "_CanLin", new MesSyCanLinPublisherAutom(eventAggregator, DeviceEnumerator.Current.IpAddress, DeviceEnumerator.Current.Port));
            }
        }

        private long GetPublisherTicks(string Key)
        {
            manager.GetPublisher(Key, out IAutomatedPublisher publisher);
            return publisher.GetPublisherTicks();
        }



        /// <summary>
        /// Lists the source names of a stream in device order, then in source order within each
        /// device.
        /// </summary>
        public string[] GetCanLinStreamingSourceNames(string StreamIdentifier)
        {
            // The bool is not checked. An unknown identifier leaves iGenericSubscriber null, and
            // the next line throws NullReferenceException.
            manager.GetSubscriber(StreamIdentifier, out IGenericSubscriber iGenericSubscriber);

            List<string> NameOfStreamingSources = new List<string>();


            if (iGenericSubscriber.SubscriptionDetails is MesSyCanLinSubscriptionDetails canLinSubscriptionDetails)
            { 
                foreach (var device in canLinSubscriptionDetails.SubscribedDevices)
                {
                    foreach (var source in device.SubscribedSources)
                    {
                        NameOfStreamingSources.Add(source.NameOfStreamingSource);
                    }
                }
            }

            else if (iGenericSubscriber.SubscriptionDetails is SubscriptionAggregat subscriptionAggregat)
            {
                // For a mixed aggregate only the CAN/LIN members contribute names; other
                // subscription types are skipped. Any other details type yields an empty array.
                foreach (var subscription in subscriptionAggregat.subscriptions)
                {
                    if (subscription is MesSyCanLinSubscriptionDetails susDets)
                    {
                        foreach (var device in susDets.SubscribedDevices)
                        {
                            foreach (var source in device.SubscribedSources)
                            {
                                NameOfStreamingSources.Add(source.NameOfStreamingSource);
                            }
                        }
                    }
                }
            }
            
            return NameOfStreamingSources.ToArray();
        }


        // ----------------------------------------------------------------------------------------------


        public void ConfigureTrace(
            string StreamIdentifyer,
            List<XnetFrame> conversionFrames,
            string[] IpAddresses,
            int[] Ports,
            int[] MicrocontrollerIndexes,
            int[] ControllerSourcesToStream,
            string[] NamesOfStreamingSources,
            int fileFormat,
            string filename,
            int maxFileSize,
            int TracingTimeInSeconds
            )
        {
            // In this flat-array overload, row i of each array describes one source. Only the IP,
            // microcontroller and source arrays are compared here. getSubscriptionDetails then
            // sorts all five arrays in place, so the caller sees them reordered by IP. maxFileSize
            // reaches the strategy as given, while the other overload receives bytes from
            // AsciiFileProperties.
            CheckArraysHaveSameSize(IpAddresses, MicrocontrollerIndexes, ControllerSourcesToStream);
            IAsciiConverter converter = GetConverter((FileFormat)fileFormat, conversionFrames);

            MesSyCanLinSubscriptionDetails subscriptionDetails = getSubscriptionDetails(IpAddresses, Ports, MicrocontrollerIndexes, ControllerSourcesToStream, NamesOfStreamingSources);
            // The tracer gets the duration and the file strategy. The trace is written later
            // through WriteTraceToFile on the common API.
            EventTracer eventTracer = new EventTracer(eventAggregator, subscriptionDetails, TracingTimeInSeconds, new AsciiFileTypeStrategy(converter, subscriptionDetails, filename, maxFileSize));

            SubscriberComposite streamAndSubscriptionDetails = new SubscriberComposite(StreamIdentifyer, eventTracer, subscriptionDetails);

            manager.AddSubscriber(streamAndSubscriptionDetails);
            AddPublisher(subscriptionDetails);
        }


        /// <summary>
        /// Same flow as the flat-array overload, but with ready subscription details and file
        /// settings, so no arrays are checked or sorted.
        /// </summary>
        public void ConfigureTrace(
            string StreamIdentifyer,
            List<XnetFrame> conversionFrames,
            MesSyCanLinSubscriptionDetails subscriptionDetails,
            AsciiFileProperties fileProperties,
            int TracingTimeInSeconds
            )
        {
            IAsciiConverter converter = GetConverter((FileFormat)fileProperties.fileFormat, conversionFrames);


            //Trace
            EventTracer eventTracer = new EventTracer(eventAggregator, subscriptionDetails, TracingTimeInSeconds, new AsciiFileTypeStrategy(converter, subscriptionDetails, fileProperties.filePath, fileProperties.maxFileSize));

            SubscriberComposite streamAndSubscriptionDetails = new SubscriberComposite(StreamIdentifyer, eventTracer, subscriptionDetails);

            manager.AddSubscriber(streamAndSubscriptionDetails);
            AddPublisher(subscriptionDetails);
        }







        // ###############################################################################################################

        public static MesSyCanLinSubscriptionDetails getSubscriptionDetails(string[] IpAddresses, int[] Ports, int[] MicrocontrollerIndexes, int[] ControllerSourcesToStream, string[] NameOfStreamingSource)
        {
            // Groups rows by IP into devices after sorting. Example: IPs [B, A, A] sort to [A, A,
            // B]. The inner loop gathers rows while the IP matches the last one, which gives
            // device A with two sources and device B with one. Each device's port is taken from
            // the last row of its group. An empty IpAddresses array throws at the first index.
            SortArraysAccordingToIpAddresses(IpAddresses, Ports, MicrocontrollerIndexes, ControllerSourcesToStream, NameOfStreamingSource);

            List<SubscribedDevice> deviceList = new List<SubscribedDevice>();
            List<SubscribedSource> sourceList;
            SubscribedSource source;
            int counter = 0;


            string lastIpAddress = IpAddresses[counter];

            while (true)
            {
                sourceList = new List<SubscribedSource>();

                while (IpAddresses[counter] == lastIpAddress)
                {
                    source = new SubscribedSource(MicrocontrollerIndexes[counter], ControllerSourcesToStream[counter], NameOfStreamingSource[counter]);
                    sourceList.Add(source);

                    counter += 1;

                    // Leaving the inner loop at the end keeps IpAddresses[counter] from reading
                    // past the array.
                    if (counter >= IpAddresses.Length)
                    {
                        break;
                    }
                }


                // counter - 1 is the last row of the group just finished, so that row supplies the
                // device's IP and port.
                deviceList.Add(new SubscribedDevice(IpAddresses[counter - 1], Ports[counter - 1], sourceList));
                if (counter >= IpAddresses.Length)
                {
                    break;
                }

                // Starts the next group with the IP at which the inner loop stopped.
                lastIpAddress = IpAddresses[counter];

            }

            return new MesSyCanLinSubscriptionDetails(deviceList);
        }


        /// <summary>
        /// Runs when a panel connects. The sender is the server's EventMemory, which carries the
        /// panel's subscription. It is registered under the fixed id "StationPanelStream", so a new
        /// connection replaces the previous panel's stream, and publishers are then added for its
        /// devices.
        /// </summary>
        private void StationPanelClientConnected(object sender, EventArgs e)
        {
            string StreamIdentifier = "StationPanelStream";
            EventMemory eventMemory = sender as EventMemory;

            MesSyCanLinSubscriptionDetails subscriptionDetails = eventMemory.SubscriptionDetails as MesSyCanLinSubscriptionDetails;

            SubscriberComposite streamAndSubscriptionDetails = new SubscriberComposite(StreamIdentifier, eventMemory, subscriptionDetails);

            manager.AddSubscriber(streamAndSubscriptionDetails);

            AddPublisher(eventMemory.SubscriptionDetails as MesSyCanLinSubscriptionDetails);
        }

        private void StationPanelClientDisconnected(object sender, EventArgs e)
        {
            // Uses the same fixed id as on connect. Publishers go too, once no other stream
            // remains.
            manager.RemovePublisherAndSubscriber("StationPanelStream");
        }



        // -----------------------------------------------------------------------------------------------


        private static void SortArraysAccordingToIpAddresses(string[] IpAddresses, int[] Ports, int[] MicrocontrollerIndexes, int[] ControllerSourcesToStream, string[] NameOfStreamingSource)
        {
            // Array.Sort(keys, items) reorders both arrays together. The first three calls sort a
            // copy of the IPs, so the original key order is still there for the next call. The
            // last call sorts IpAddresses itself. All five arrays are changed in place for the
            // caller.
            Array.Sort(IpAddresses.ToArray(), MicrocontrollerIndexes);
            Array.Sort(IpAddresses.ToArray(), ControllerSourcesToStream);
            Array.Sort(IpAddresses.ToArray(), Ports);
            Array.Sort(IpAddresses, NameOfStreamingSource);
        }



        private void CheckArraysHaveSameSize(string[] IpAddress, int[] microcontrollerIndex, int[] controllerSourceToStream)
        {
            // Compares only these three lengths. A mismatch throws before anything is subscribed.
            if (IpAddress.Length != microcontrollerIndex.Length || IpAddress.Length != controllerSourceToStream.Length)
            {
                throw new Exception("Input arrays must have the same size.");
            }
        }




    }
}
