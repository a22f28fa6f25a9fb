/*
 * Gives every core the same EventAggregator and PublisherSubscriberManager. Publishers,
 * subscribers and the station panel therefore meet on one bus and one registry per process.
 */
using RENDANOR.EventMessaging;


namespace MesSyStreaming.TestStandInterface
{
    //##################################################################################


    public class EventAggregatorSingleton
    {
        private EventAggregatorSingleton() { }

        public static EventAggregator Instance
        {
            get
            {
                // The first read triggers Nested's static constructor, which the runtime runs once
                // even under concurrent access. The aggregator is therefore created lazily and
                // only once.
                return Nested.instance.eventAggregator;
            }
        }


        private volatile EventAggregator eventAggregator = new EventAggregator();
        class Nested
        {
            internal static readonly EventAggregatorSingleton instance;
            static Nested()
            {
                instance = new EventAggregatorSingleton();
            }
        }
    }

    //##################################################################################

    public sealed class PublisherSubscriberManagerSingleton
    {
        static volatile PublisherSubscriberManagerSingleton instance;
        static object syncRoot = new object();
        private static volatile PublisherSubscriberManager manager = new PublisherSubscriberManager();

        PublisherSubscriberManagerSingleton() { }

        public static PublisherSubscriberManager Instance
        {
            get
            {

                if (instance == null)
                {
                    lock (syncRoot)
                    {
                        if (instance == null)
                            instance = new PublisherSubscriberManagerSingleton();
                    }
                }
                // The returned manager is the static field built at type initialization. Every
                // caller gets the same object, whether or not the locked block has run.
                return manager;
            }

        }

    }



}
