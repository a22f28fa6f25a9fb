/*
 * Identifies where a CAN/LIN packet came from: the device address, the microcontroller index and
 * the controller source on that microcontroller.
 */
using System;
using RENDANOR.EventMessaging;

namespace MesSyStreaming.TestStandInterface
{
    public class MesSyCanLinPublicationDetails : IPublicationDetails
    {
        public MesSyCanLinPublicationDetails()
        {
        }

        public String IpAddress { get; set; }
        public int MicrocontrollerIndex { get; set; }
        public int ControllerSourceToStream { get; set; }

        /// <summary>
        /// MesSyCanLinPublisherAutom fills these from its server name and from header bytes 2 and
        /// 5.
        /// </summary>
        public MesSyCanLinPublicationDetails(string IpAddress, int MicrocontrollerIndex, int ControllerSourceToStream)
        {
            this.IpAddress = IpAddress;
            this.MicrocontrollerIndex = MicrocontrollerIndex;
            this.ControllerSourceToStream = ControllerSourceToStream;
        }
    }
}
