using System;
using System.Collections.Generic;
using System.Linq;

namespace RENDANOR.EventMessaging.GenericSubscriber
{
    /// <summary>
    /// A parameterless constructor and public setters let XmlSerializer rebuild frames.
    /// </summary>
    public class XnetFrame
    {
        public List<XnetSignal> Signals { get; set; }

        public string Comment { get; set; }

        public int ConfigStatus { get; set; }

        public byte[] DefaultPayload { get; set; }

        public UInt32 ID { get; set; }

        public String NameShort { get; set; }

        public UInt32 PayLength { get; set; }

        public bool CanIdExtended { get; set; }

        public UInt32 CanTimingType { get; set; }

        public Double CanTxTime { get; set; }

        public XnetFrame()
        {
                
        }

        public XnetFrame(List<XnetSignal> Signals, String NameShort, String Comment, int ConfigStatus, byte[] DefaultPayload, UInt32 ID, UInt32 PayLength, bool CanIdExtended, UInt32 CanTimingType, double CanTxTime)
        {
            this.Signals = Signals;
            this.NameShort = NameShort;
            this.Comment = Comment;
            this.ConfigStatus = ConfigStatus;
            this.DefaultPayload = DefaultPayload;
            this.ID = ID;
            this.PayLength = PayLength;
            this.CanIdExtended = CanIdExtended;
            this.CanTimingType = CanTimingType;
            this.CanTxTime = CanTxTime;
        }

        /// <summary>
        /// Signals is null after the parameterless constructor, so this throws unless Signals has
        /// been set.
        /// </summary>
        public void AddSignal(XnetSignal signal)
        {
            this.Signals.Add(signal);
        }

        /// <summary>
        /// First() throws when no signal has this name. When several share the name, the first one
        /// is returned.
        /// </summary>
        public XnetSignal GetSignalByName(string SignalName)
        {
            return (from s in Signals where s.NameShort == SignalName select s).First();
        }
    }

    /// <summary>
    /// GetList returns the live list, so changes made through it alter this object.
    /// </summary>
    public class XnetFrameList
    {
        List<XnetFrame> xnetFrames = new List<XnetFrame>();

        public void AddFrame(XnetFrame xnetSignal)
        {
            xnetFrames.Add(xnetSignal);
        }

        public void AddFrame(List<XnetSignal> Signals, String NameShort, String Comment, int ConfigStatus, byte[] DefaultPayload, UInt32 ID, UInt32 PayLength, bool CanIdExtended, UInt32 CanTimingType, double CanTxTime)
        {
            xnetFrames.Add(new XnetFrame(Signals, NameShort, Comment, ConfigStatus, DefaultPayload, ID, PayLength, CanIdExtended, CanTimingType, CanTxTime));
        }

        public List<XnetFrame> GetList()
        {
            return xnetFrames;
        }
    }
}
