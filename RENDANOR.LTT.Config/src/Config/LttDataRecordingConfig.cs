using System;
using System.Collections.Generic;

namespace RENDANOR.LTT.Config
{
    /// <summary>
    /// What the TestStand module records (DataRecordingConfig.xml): the outputs, the decimal
    /// separator of written numbers, the measurements (signals) to record, and how often.
    /// </summary>
    public class LttDataRecordingConfig
    {
        [Flags]
        public enum RecordingOutputTypeEnum
        {
            OFF = 0,
            DATABASE = 1,
            CSV = 2,
            MDF = 4
        }

        public RecordingOutputTypeEnum RecordingOutputType { get; set; } = RecordingOutputTypeEnum.OFF;

        public string DecimalSeparator { get; set; } = ".";

        /// <summary>
        /// Within one interval each result (step and signal) is recorded once.
        /// </summary>
        public double RecordingIntervalSeconds { get; set; } = 60;

        public List<MeasurementConfig> Measurements { get; set; } = new List<MeasurementConfig>();

        public bool HasOutputTypeSet(RecordingOutputTypeEnum outputType)
        {
            return (RecordingOutputType & outputType) == outputType;
        }
    }

    /// <summary>
    /// A recorded signal; a DutType of null means every DUT type.
    /// </summary>
    public class MeasurementConfig
    {
        public int ID { get; set; }
        public string Name { get; set; }
        public string DutType { get; set; }
    }
}
