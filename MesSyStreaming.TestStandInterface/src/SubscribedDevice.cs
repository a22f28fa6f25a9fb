/*
 * Plain data holder for one device's IP address, its port and the sources subscribed on it.
 */
using System;
using System.Collections.Generic;

namespace MesSyStreaming.TestStandInterface
{
    public class SubscribedDevice
    {
        /// <summary>
        /// Leaves SubscribedSources null, not empty.
        /// </summary>
        public SubscribedDevice()
        {
        }

        public String IpAddress { get; set; }
        public int Port { get; set; }

        public List<SubscribedSource> SubscribedSources { get; set; }

        public SubscribedDevice(string IpAddress, int Port, List<SubscribedSource> SubscribedSources)
        {
            this.IpAddress = IpAddress;
            this.Port = Port;
            this.SubscribedSources = SubscribedSources;
        }
    }
}
