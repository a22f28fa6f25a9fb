// Stand-in for National Instruments' TDMS .NET library (namespace NationalInstruments.Tdms):
// options, enums and properties that RENDANOR.TDMS.Writer uses.
using System;

namespace NationalInstruments.Tdms
{
    /// <summary>
    /// Options, type enums and a property holder; the option and property classes only store what
    /// they are given.
    /// </summary>
    public enum TdmsFileFormat { Version2 }

    public enum TdmsDataType { Boolean, DoubleFloat, SingleFloat, String, I8, I16, I32, I64, U8, U16, U32, U64, TimeStamp }

    public enum TdmsPropertyDataType { Boolean, TimeStamp, Double, Single, Int16, Int32, Int64, Int8, String, UInt16, UInt32, UInt64, UInt8 }

    public enum TdmsSaveFile { MemoryOnly }

    public enum TdmsWaveformTimingType { WaveformAttributes }

    public class TdmsFileOptions
    {
        public TdmsFileFormat FileFormat { get; set; } = TdmsFileFormat.Version2;
        public bool BufferingDisabled { get; set; }
        public bool CreateIndexFile { get; set; }
    }

    public class TdmsAnalogWaveformWriteOptions
    {
        public TdmsAnalogWaveformWriteOptions(TdmsSaveFile saveFile, bool writeScaledData, string timingChannelName, TdmsWaveformTimingType timingType)
        {
            SaveFile = saveFile;
            WriteScaledData = writeScaledData;
            TimingChannelName = timingChannelName;
            TimingType = timingType;
        }

        public TdmsSaveFile SaveFile { get; }
        public bool WriteScaledData { get; }
        public string TimingChannelName { get; }
        public TdmsWaveformTimingType TimingType { get; }
    }

    public class TdmsProperty
    {
        private readonly object value;

        public TdmsProperty(string name, TdmsPropertyDataType dataType, object value)
        {
            Name = name;
            DataType = dataType;
            this.value = value;
        }

        public string Name { get; }
        public TdmsPropertyDataType DataType { get; }

        public object GetValue() => value;
    }
}
