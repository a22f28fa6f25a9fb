using System;
using System.Runtime.InteropServices;

namespace RENDANOR.EventMessaging.GenericSubscriber
{
    /// <summary>
    /// The string and array fields are references, so Sequential layout fixes the field order but
    /// not a flat binary size.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct GenericCanMessageStruct
    {
        public string Interface;
        public uint CanId;
        public DateTime TimeStamp;
        public bool IsRxMessage;
        public uint DLC;
        /// <summary>
        /// Nothing shown checks that Data's length matches DLC.
        /// </summary>
        public byte[] Data;
    }

    /// <summary>
    /// Same shape as the CAN struct, but with no identifier field.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct GenericLinMessageStruct
    {
        public string Interface;
        public DateTime TimeStamp;
        public bool IsRxMessage;
        public byte[] Data;
    }

    internal enum Command
    {
        StartConfiguration,
        StartTransmission,
        ConnectionLost
    }
}
