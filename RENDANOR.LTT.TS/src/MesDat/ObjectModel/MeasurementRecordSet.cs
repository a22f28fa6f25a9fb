using System;
using System.Collections.Generic;

namespace RENDANOR.LTT.MesDat.ObjectModel
{
    /// <summary>
    /// One recorded result: when, which measurement, its value (a number or a text) and status,
    /// the further columns that every record has (station values, step values) and the step's
    /// dynamic columns, by name.
    /// </summary>
    public class MeasurementRecordSet
    {
        public DateTime Time { get; set; }
        public uint MeasurementID { get; set; }
        public string MeasurementName { get; set; }
        public double? Value { get; set; }
        public string Text { get; set; }
        public string Status { get; set; }
        public List<KeyValuePair<string, object>> Columns { get; } = new List<KeyValuePair<string, object>>();
        public List<KeyValuePair<string, object>> DynamicColumns { get; } = new List<KeyValuePair<string, object>>();
    }
}
