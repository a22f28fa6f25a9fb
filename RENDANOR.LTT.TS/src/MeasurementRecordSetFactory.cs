/*
 * Turns one TestResult into a MeasurementRecordSet for the recording outputs. The constructor
 * takes a snapshot of the sequence context: the recording and TCC-change flags, the station
 * values, the step's dynamic properties and the time. GetRecord later combines that snapshot with
 * the result and the recording configuration, so it can run after the context is gone. StepId,
 * Signal and TccChange are what RecordTracker keys and resets on.
 */
using NationalInstruments.TestStand.Interop.API;
using RENDANOR.LTT.Config;
using RENDANOR.LTT.MesDat.ObjectModel;
using System;
using System.Collections.Generic;
using System.Linq;

namespace RENDANOR.LTT.TS
{
    /// <summary>
    /// Builds the record of a result: the time, the station values (LTT.Station.*), the result
    /// values, and every step property named dynCol_... as a further column. The station values are
    /// read when the factory is made, while the context is still valid.
    /// </summary>
    public class MeasurementRecordSetFactory
    {
        /// <summary>
        /// Read in this order, so every record's station columns, and the CSV header built from
        /// them, keep one layout.
        /// </summary>
        private static readonly string[] StationProperties =
        {
            LttTsConstants.PROP_STATION_INDEX, LttTsConstants.PROP_STATION_RUNTIME, LttTsConstants.PROP_STATION_ELECTRIC_RUNTIME,
            LttTsConstants.PROP_STATION_TESTORDER, LttTsConstants.PROP_STATION_QUALNAME, LttTsConstants.PROP_STATION_DUTNAME,
            LttTsConstants.PROP_STATION_VOLTAGE, LttTsConstants.PROP_STATION_VOLTAGE_OVERRIDE, LttTsConstants.PROP_STATION_TEMPERATURE,
            LttTsConstants.PROP_STATION_HUMIDITY, LttTsConstants.PROP_STATION_OM, LttTsConstants.PROP_STATION_CYCLES
        };

        private readonly LttDataRecordingConfig config;
        private readonly TestResult result;
        private readonly bool ignoreConfig;
        private readonly bool recordingActive;
        /// <summary>
        /// Taken when the factory is built, not when GetRecord runs, so the record carries the
        /// moment the result was captured.
        /// </summary>
        private readonly DateTime time = DateTime.Now;
        private readonly List<KeyValuePair<string, object>> stationColumns = new List<KeyValuePair<string, object>>();
        private readonly List<KeyValuePair<string, object>> dynamicColumns = new List<KeyValuePair<string, object>>();

        public MeasurementRecordSetFactory(LttDataRecordingConfig config, SequenceContext context, TestResult result, bool ignoreConfig)
        {
            this.config = config;
            this.result = result;
            this.ignoreConfig = ignoreConfig;
            PropertyObject c = context.AsPropertyObject();
            // A missing flag counts as false, so such a station records nothing unless
            // ignoreConfig is set.
            recordingActive = c.Exists(LttTsConstants.PROP_STATION_REC_ACTIVE, 0) && c.GetValBoolean(LttTsConstants.PROP_STATION_REC_ACTIVE, 0);
            TccChange = c.Exists(LttTsConstants.PROP_STATION_TCC_CHANGE, 0) && c.GetValBoolean(LttTsConstants.PROP_STATION_TCC_CHANGE, 0);
            foreach (string name in StationProperties)
            {
                // Cuts the first twelve characters, the length of LTT.Station., so each name must
                // start with that prefix; a missing property gives a null value, not a missing
                // column.
                stationColumns.Add(new KeyValuePair<string, object>(name.Substring("LTT.Station.".Length), c.Exists(name, 0) ? c.GetValVariant(name, 0) : null));
            }
            PropertyObject step = context.Step.AsPropertyObject();
            // Only the step's direct sub-properties are searched; one named with the prefix
            // followed by Gain becomes column Gain.
            for (int i = 0; i < step.GetNumSubProperties(""); i++)
            {
                PropertyObject property = step.GetNthSubProperty("", i, 0);
                if (property.Name.StartsWith(LttTsConstants.PROP_DYN_VALUE_PREFIX))
                {
                    dynamicColumns.Add(new KeyValuePair<string, object>(property.Name.Substring(LttTsConstants.PROP_DYN_VALUE_PREFIX.Length), property.GetValVariant("", 0)));
                }
            }
        }

        public string StepId => result.StepId;

        /// <summary>
        /// The recorded signal: the LTT limit's signal, else the step name.
        /// </summary>
        public string Signal => result.Signal ?? result.StepName;

        public bool TccChange { get; }

        /// <summary>
        /// The first entry in list order wins: a name match whose DutType is null or equal to the
        /// result's; with no config this is null.
        /// </summary>
        private MeasurementConfig Configured => config?.Measurements.FirstOrDefault(m => m.Name == Signal && (m.DutType == null || m.DutType == result.DutType));

        /// <summary>
        /// The record; null when recording does not apply to this result: recording not active
        /// for the station, a NoLog step type, a signal not configured for the DUT type. With
        /// ignoreConfig every result gets a record.
        /// </summary>
        public MeasurementRecordSet GetRecord()
        {
            MeasurementConfig measurement = Configured;
            // With ignoreConfig a result missing from the configuration still gets a record, with
            // MeasurementID 0.
            if (!ignoreConfig && (!recordingActive || result.StepTypeName == LttTsConstants.PROP_STYPE_LTTNoLog || measurement == null))
            {
                return null;
            }
            // Value prefers the numeric result, then a pass/fail as 1 or 0, else null, leaving
            // string results to Text.
            var record = new MeasurementRecordSet
            {
                Time = time,
                MeasurementID = (uint)(measurement?.ID ?? 0),
                MeasurementName = Signal,
                Value = result.NumericResult ?? (result.PassFail.HasValue ? (result.PassFail.Value ? 1 : 0) : null),
                Text = result.StringResult,
                Status = result.Status
            };
            // Station columns come first, then the eight step columns in a fixed order; the CSV
            // model writes its header from the first record's keys.
            record.Columns.AddRange(stationColumns);
            record.Columns.Add(new KeyValuePair<string, object>("Step", result.StepName));
            record.Columns.Add(new KeyValuePair<string, object>("StepId", result.StepId));
            record.Columns.Add(new KeyValuePair<string, object>("Sequence", result.SequenceName));
            record.Columns.Add(new KeyValuePair<string, object>("Unit", result.Units));
            record.Columns.Add(new KeyValuePair<string, object>("LowLimit", result.LowLimit));
            record.Columns.Add(new KeyValuePair<string, object>("HighLimit", result.HighLimit));
            record.Columns.Add(new KeyValuePair<string, object>("Comparator", result.Comparator));
            record.Columns.Add(new KeyValuePair<string, object>("ErrorNumber", result.ErrorNumber));
            record.DynamicColumns.AddRange(dynamicColumns);
            return record;
        }
    }
}
