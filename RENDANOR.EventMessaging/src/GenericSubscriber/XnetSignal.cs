/*
 * Holds CAN signal definitions and saves or loads lists of CAN frames as XML. XnetSignalList
 * collects signals in insertion order and hands out its own list. XnetSerializer writes a
 * List<XnetFrame> to a file and reads one back with XmlSerializer, which is why the frame and
 * signal classes keep parameterless constructors and public setters.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using System.Xml.Serialization;

namespace RENDANOR.EventMessaging.GenericSubscriber
{
    public class XnetSignalList
    {
        List<XnetSignal> xnetSignals = new List<XnetSignal>();
        public void AddSignal(XnetSignal xnetSignal)
        {
            xnetSignals.Add(xnetSignal);
        }
        public void AddSignal(string NameShort, uint ByteOrder, string Comment, int ConfigStatus, uint DataType, double DefaultValue, double MaxValue, double MinValue, uint NumberOfBits, double ScalingFactor, double ScalingOffset, uint StartBit, string Unit)
        {
            xnetSignals.Add(new XnetSignal(NameShort, ByteOrder, Comment, ConfigStatus, DataType, DefaultValue, MaxValue, MinValue, NumberOfBits, ScalingFactor, ScalingOffset, StartBit, Unit));
        }
        /// <summary>
        /// Returns the internal list itself, so changes the caller makes show up in later calls.
        /// </summary>
        public List<XnetSignal> GetList()
        {
            return xnetSignals;
        }
    }

    public static class XnetSerializer
    {
        public static void SerializeAsXml(List<XnetFrame> frames, string filename)
        {

            var serializer = new XmlSerializer(typeof(List<XnetFrame>));
            // A StreamWriter on a path creates the file or overwrites an existing one, and
            // disposing it flushes and closes the file.
            using (TextWriter writer = new StreamWriter(filename))
            {
                serializer.Serialize(writer, frames);
            }
        }

        public static List<XnetFrame> DeserializeFromXml(string filename)
        {
            var serializer = new XmlSerializer(typeof(List<XnetFrame>));
            // With DTD processing prohibited, a document containing a DTD makes the reader throw
            // XmlException, and the null resolver keeps it from loading external resources.
            var settings = new XmlReaderSettings { DtdProcessing = DtdProcessing.Prohibit, XmlResolver = null };
            using (TextReader reader = new StreamReader(filename))
            using (XmlReader xmlReader = XmlReader.Create(reader, settings))
            {
                // The root element must match what SerializeAsXml writes for List<XnetFrame>;
                // otherwise Deserialize throws InvalidOperationException.
                return (List<XnetFrame>)serializer.Deserialize(xmlReader);
            }
        }
    }

    // Definition of a CAN signal
    //Is Serializable tot be able to serialize the frame into a XML 
    public class XnetSignal
    {
        /// <summary>
        /// The parameterless constructor and the public setters are needed by XmlSerializer to
        /// create signals while deserializing.
        /// </summary>
        public XnetSignal()
        {
        }

        /// <summary>
        /// Each parameter is assigned to its property one to one, and no ranges are checked, so a
        /// MinValue above MaxValue is accepted.
        /// </summary>
        public XnetSignal(string NameShort, uint ByteOrder, string Comment, int ConfigStatus, uint DataType, double DefaultValue, double MaxValue, double MinValue, uint NumberOfBits, double ScalingFactor, double ScalingOffset, uint StartBit, string Unit)
        {
            this.NameShort = NameShort;
            this.ByteOrder = ByteOrder;
            this.Comment = Comment;
            this.ConfigStatus = ConfigStatus;
            this.DataType = DataType;
            this.DefaultValue = DefaultValue;
            this.MaxValue = MaxValue;
            this.MinValue = MinValue;
            this.NumberOfBits = NumberOfBits;
            this.ScalingFactor = ScalingFactor;
            this.ScalingOffset = ScalingOffset;
            this.StartBit = StartBit;
            this.Unit = Unit;
        }

        public string NameShort { get; set; }
        public uint ByteOrder { get; set; }
        public string Comment { get; set; }
        public int ConfigStatus { get; set; }
        public uint DataType { get; set; }
        public double DefaultValue { get; set; }
        public double MaxValue { get; set; }
        public double MinValue { get; set; }
        public uint NumberOfBits { get; set; }
        public double ScalingFactor { get; set; }
        public double ScalingOffset { get; set; }
        public uint StartBit { get; set; }
        public string Unit { get; set; }
    }
}
