using System.Collections.Generic;
using System.IO;
using System.Xml;
using System.Xml.Serialization;

namespace RENDANOR.EventMessaging.GenericSubscriber
{
    /// <summary>
    /// GetList returns the live list, so changes made through it alter this object.
    /// </summary>
    public class XnetSignalList
    {
        List<XnetSignal> xnetSignals = new List<XnetSignal>();

        public void AddSignal(XnetSignal xnetSignal)
        {
            xnetSignals.Add(xnetSignal);
        }

        public void AddSignal(string  NameShort, uint ByteOrder, string Comment, int ConfigStatus, uint DataType, double DefaultValue, double MaxValue, double MinValue, uint NumberOfBits, double ScalingFactor, double ScalingOffset, uint StartBit, string Unit)
        {
            xnetSignals.Add(new XnetSignal(NameShort, ByteOrder, Comment, ConfigStatus, DataType, DefaultValue, MaxValue, MinValue, NumberOfBits, ScalingFactor, ScalingOffset, StartBit, Unit));
        }

        public List<XnetSignal> GetList()
        {
            return xnetSignals;
        }
    }

    public static class XnetSerializer
    {
        /// <summary>
        /// An existing file is overwritten.
        /// </summary>
        public static void SerializeAsXml(List<XnetFrame> frames, string filename)
        {
            XmlSerializer serializer = new XmlSerializer(typeof(List<XnetFrame>));
            using (TextWriter writer = new StreamWriter(filename))
            {
                serializer.Serialize(writer, frames);
            }
        }

        /// <summary>
        /// DTD processing is prohibited and no resolver is set, so an XML file cannot pull in
        /// external entities.
        /// </summary>
        public static List<XnetFrame> DeserializeFromXml(string filename)
        {
            XmlSerializer serializer = new XmlSerializer(typeof(List<XnetFrame>));
            using (TextReader reader = new StreamReader(filename))
            using (XmlReader xmlReader = XmlReader.Create(reader, new XmlReaderSettings { DtdProcessing = DtdProcessing.Prohibit, XmlResolver = null }))
            {
                return (List<XnetFrame>)serializer.Deserialize(xmlReader);
            }
        }
    }

    /// <summary>
    /// Public setters and the parameterless constructor are required for XML round-tripping.
    /// </summary>
    public class XnetSignal
    {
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

        public XnetSignal() { }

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
    }
}
