/*
 * Describes one CAN frame with its identifier, payload settings and signals, in a form
 * XmlSerializer can read and write through the parameterless constructor and public setters.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;


namespace RENDANOR.EventMessaging.GenericSubscriber
{

    // Definition of a CAN frame 
    //Is Serializable tot be able to serialize the frame into a XML 
    public class XnetFrame
    {

        /// <summary>
        /// Leaves Signals null, so AddSignal and GetSignalByName need it set first through the
        /// setter or the other constructor.
        /// </summary>
        public XnetFrame()
        { }
        public XnetFrame(List<XnetSignal> Signals, string NameShort, string Comment, int ConfigStatus, byte[] DefaultPayload, uint ID,
                    uint PayLength, bool CanIdExtended, uint CanTimingType, double CanTxTime)
        {
            this.Signals = Signals;
            this.NameShort = NameShort;
            this.Comment = Comment;
            this.ConfigStatus = ConfigStatus;
            // The payload array is stored as given, not copied.
            this.DefaultPayload = DefaultPayload;
            this.ID = ID;
            this.PayLength = PayLength;
            this.CanIdExtended = CanIdExtended;
            this.CanTimingType = CanTimingType;
            this.CanTxTime = CanTxTime;
        }

        public List<XnetSignal> Signals { get; set; }

        public string Comment { get; set; }
        public int ConfigStatus { get; set; }
        public byte[] DefaultPayload { get; set; }
        public uint ID { get; set; }
        public string NameShort { get; set; }
        public uint PayLength { get; set; }
        public bool CanIdExtended { get; set; }
        public uint CanTimingType { get; set; }
        public double CanTxTime { get; set; }

        public void AddSignal(XnetSignal signal)
        {
            this.Signals.Add(signal);
        }

    public XnetSignal GetSignalByName(string SignalName)
    {
        // Compares names with ordinal, case-sensitive equality and returns the first match; when
        // nothing matches, First throws InvalidOperationException.
        return Signals.First(s => s.NameShort == SignalName);
    }
}
}
