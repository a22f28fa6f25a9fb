using System;
using RENDANOR.EventMessaging;

namespace RENDANOR.EventMessaging.GenericSubscriber
{
    /// <summary>
    /// Generic CAN message structure
    /// </summary>
    public struct GenericCanMessageStruct
    {
        /// <summary>
        /// Interface
        /// </summary>
        public String Interface;
        /// <summary>
        /// Identifier
        /// </summary>
        public uint CanId;
        /// <summary>
        /// Timestamp
        /// </summary>
        public double TimeStamp;
        /// <summary>
        /// Is receive message
        /// </summary>
        public Boolean IsRxMessage;
        /// <summary>
        /// Data length
        /// </summary>
        public uint DLC;
        /// <summary>
        /// Data
        /// </summary>
        public Byte[] Data;
    }

    /// <summary>
    /// Generic LIN message structure
    /// </summary>
    public struct GenericLinMessageStruct
    {
        /// <summary>
        /// Interface
        /// </summary>
        public String Interface;
        /// <summary>
        /// Timestamp
        /// </summary>
        public double TimeStamp;
        /// <summary>
        /// Is receive message
        /// </summary>
        public Boolean IsRxMessage;
        /// <summary>
        /// Data
        /// </summary>
        public Byte[] Data;
    }
    
}
