/*
 * Registry of subscribers keyed by stream identifier and publishers keyed by device. Publishers
 * are shared: a key already present is not added again. All publishers are disconnected and
 * dropped together only when the last subscriber is removed. Adding a subscriber under an id in
 * use removes the old one first, and errors are logged and rethrown to the caller.
 */
using System;
using System.Collections.Generic;
using RENDANOR.EventMessaging;


namespace MesSyStreaming.TestStandInterface
{
    //#################################################################################

    public class PublisherSubscriberManager
    {
        /// <summary>
        /// Keyed by IP plus a type suffix such as "_CanLin", so one entry serves every stream
        /// reading that device.
        /// </summary>
        private ThreadSafeDictionary<string, IAutomatedPublisher> publisherDict = new ThreadSafeDictionary<string, IAutomatedPublisher>();
        /// <summary>
        /// Holds composite.subscriber itself, so lookups return the FileStreamer, EventTracer or
        /// EventMemory.
        /// </summary>
        private ThreadSafeDictionary<string, IGenericSubscriber> subscriberDict = new ThreadSafeDictionary<string, IGenericSubscriber>();
        /// <summary>
        /// Serializes publisher adds with the bulk removal, so no publisher is added while the
        /// dictionary is being drained.
        /// </summary>
        private readonly object publisherLock = new object();


        private static readonly NLog.Logger Logger = NLog.LogManager.GetCurrentClassLogger();


        //##################################################################################




        public void AddSubscriber(SubscriberComposite composite)
        {
            try
            {

                // If this id was the only stream, removing it also disconnects every publisher.
                // Callers add publishers after this call, so those publishers are created and
                // connected again.
                RemoveSubscriberIfExisting(composite.identifier);

                bool success = subscriberDict.AddEntry(composite.identifier, composite.subscriber);

                // Subscribe runs only after the entry is stored, so a receiving stream can always
                // be found for removal.
                if (success) { composite.subscriber.Subscribe<EventAggregatorMessage>(composite.subscription); }

                if (!success) { throw new Exception("Could not add subscriber."); }


                if (success) { Logger.Info("Added Subscriber."); }
            }
            catch (Exception e)
            {
                Logger.Error(e);
                Logger.Info("Error in AddSubscriber.");
                throw e;
            }
        }




        public void AddPublisher(string Key, IAutomatedPublisher publisher)
        {
            try
            {
                //lock is needed here
                lock (publisherLock)
                {

                    // An existing key returns without connecting, and the passed publisher is
                    // dropped.
                    if (publisherDict.EntryDoesNotExist(Key))
                    {
                        bool success = publisherDict.AddEntry(Key, publisher);

                        // Connect runs inside the lock; a slow connect blocks other publisher
                        // changes. A publisher that cannot connect is not kept, so a later
                        // subscription to its device adds a new one.
                        if (success) { try { publisher.Connect(); } catch { publisherDict.Remove(Key); throw; } }

                        if (!success) { throw new Exception("Could not add Publisher"); }

                        if (success) { Logger.Info("Added Publisher."); }
                    }
                }
            }
            catch (Exception e)
            {
                Logger.Info("Error in AddPublisher.");
                Logger.Error(e);
                throw e;
            }

        }




        private void RemoveSubscriberIfExisting(string StreamIdentifyer)
        {
            if (subscriberDict.EntryExists(StreamIdentifyer))
            {
                RemovePublisherAndSubscriber(StreamIdentifyer);
            }

        }

        // all subscriber are gone, there may be some publisher left
        public bool RemovePublisherAndSubscriber(string StreamIdentifyer)
        {
            try
            {

                // Example: streams S1 and S2 both read device A. Stopping S1 unsubscribes it and
                // leaves "A_CanLin" because S2 remains; stopping S2 then disconnects and removes
                // that publisher. An unknown id returns false and touches nothing.
                bool streamExists = subscriberDict.EntryExists(StreamIdentifyer);

                if (streamExists)
                {
                    if (publisherDict.IsEmpty())
                    {
                        Logger.Info("DesignError. There was no publisher.");
                    }

                    subscriberDict.Remove(StreamIdentifyer, out IGenericSubscriber subscriber);

                    // The entry is already gone when Unsubscribe runs. If Unsubscribe throws, the
                    // exception is logged and rethrown, and RemovePublisher is not reached.
                    subscriber.Unsubscribe<EventAggregatorMessage>();

                    Logger.Info("Removed Subscriber.");
                    RemovePublisher();
                }
                return streamExists;
            }
            catch (Exception e)
            {
                Logger.Info("Error in AddPublisher.");
                Logger.Error(e);
                throw e;
            }
        }

        



        private void RemovePublisher()
        {
            lock (publisherLock)
            {

                // Runs only when no subscriber remains. The single & evaluates both checks, but
                // gives the same result as &&.
                if (subscriberDict.IsEmpty() & publisherDict.IsNotEmpty())
                {
                    List<IAutomatedPublisher> removedPublisher = new List<IAutomatedPublisher>();
                    publisherDict.RemoveAll(out removedPublisher);
                    DisconnectAllPublisher(removedPublisher);

                    if (publisherDict.IsEmpty()) { Logger.Info("Removed Publisher."); }
                    if (publisherDict.IsNotEmpty())
                    {
                        // A second drain is tried. If entries still remain after it, an exception
                        // reports how many.
                        Logger.Info("Could not clean up PublisherDictionary. Remaining elements: " + publisherDict.Count().ToString());
                        publisherDict.RemoveAll(out removedPublisher);
                        DisconnectAllPublisher(removedPublisher);
                        if (publisherDict.IsNotEmpty()) { throw new Exception("Could not clean up PublisherDictionary. Remaining elements: " + publisherDict.Count().ToString()); }
                    }
                }
            }
        }


        private void DisconnectAllPublisher(List<IAutomatedPublisher> removedPublisher)
        {
            foreach (var pub in removedPublisher)
            {
                // An exception from Disconnect propagates to RemovePublisherAndSubscriber, which
                // logs and rethrows it.
                pub.Disconnect();
            }
        }



        public bool GetSubscriber(string StreamIdentifyer, out IGenericSubscriber subscriber)
        {
            try
            {
                // Returns false, with a null out value, for an unknown id, so callers that skip
                // the bool get null.
                return subscriberDict.GetEntry(StreamIdentifyer, out subscriber);
            }
            catch (Exception e)
            {
                Logger.Error(e);
                throw e;
            }
        }

        public bool GetPublisher(string Key, out IAutomatedPublisher Publisher)
        {
            try
            {
                // Like GetSubscriber: an unknown key gives false and a null publisher.
                return publisherDict.GetEntry(Key, out Publisher);
            }
            catch (Exception e)
            {
                Logger.Error(e);
                throw e;
            }
        }

        public bool PublisherExists(string Key)
        {
            try
            {
                return publisherDict.EntryExists(Key);
            }
            catch (Exception e)
            {
                Logger.Error(e);
                throw e;
            }
        }



    }
}
