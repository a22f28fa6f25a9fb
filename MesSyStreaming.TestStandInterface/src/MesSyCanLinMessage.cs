/*
 * Event message carrying the bytes of one received packet together with the publication details of
 * its source.
 */
using System;
using System.Collections.Generic;

using RENDANOR.EventMessaging;

namespace MesSyStreaming.TestStandInterface
{
    public class MesSyCanLinMessage : EventAggregatorMessage
    {
        public List<Byte> Data { get; set; }

        /// <summary>
        /// Leaves Data and the publication details unset.
        /// </summary>
        public MesSyCanLinMessage()
            : base()
        {
        }

        public MesSyCanLinMessage(List<Byte> Data, MesSyCanLinPublicationDetails publicationDetails)
            : base()
        {
            this.Data = Data;
            base.publicationDetails = publicationDetails;
        }
    }
}
