using System;
using RENDANOR.EventMessaging;
using System.Runtime.InteropServices;

namespace RENDANOR.EventMessaging.GenericSubscriber
{
    /// <summary>
    /// Generic CAN message structure
    /// The string and array fields are references, so Sequential layout fixes the field order but
    /// not a flat binary size.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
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
        /// Nothing shown checks that Data's length matches DLC.
        /// </summary>
        public Byte[] Data;
    }

    /// <summary>
    /// Generic LIN message structure
    /// Same shape as the CAN struct, but with no identifier field.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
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
