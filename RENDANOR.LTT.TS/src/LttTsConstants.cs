/*
 * Holds the string constants the TestStand integration compares against. Step type names are
 * matched against StepType.Name, and the other values are property lookup paths for globals, file
 * globals and station data. ResultProcessor uses the two MesSy communication names as name
 * prefixes when it decides which steps produce results.
 */
using System;
using System.Linq;

namespace RENDANOR.LTT.TS
{
    public static class LttTsConstants
    {
        /// <summary>
        /// ResultProcessor.IsValidResult accepts any step type whose name contains "Test", so every
        /// name here except the two MesSy ones passes that check on that ground.
        /// </summary>
        public const string PROP_STYPE_NUMLIM = "NumericLimitTest";
        public const string PROP_STYPE_PASSFAIL = "PassFailTest";
        public const string PROP_STYPE_STRING = "StringValueTest";
        /// <summary>
        /// Both Dynamic names contain "LttLimitTest", so ResultProcessor.EvaluateLttStepStatus
        /// processes both of them; the "NoLog" suffix does not exclude the second one from that
        /// check.
        /// </summary>
        public const string PROP_STYPE_LTT = "DynamicLttLimitTest";
        public const string PROP_STYPE_LTTNoLog = "DynamicLttLimitTestNoLog";
        /// <summary>
        /// These two are matched with StartsWith, so a step type whose name begins with either of
        /// them also counts as a valid result.
        /// </summary>
        public const string PROP_STYPE_MESSY1_COMM = "MesSyI_CAN_Communication";
        public const string PROP_STYPE_MESSY2_COMM = "MesSyII_DUT_Communication";
        
        public const string PROP_SG_MESSY_ENABLED = "LTT.MESSY.ENABLED";

        /// <summary>
        /// Each value is a TestStand property lookup string, so it must match the property path in
        /// the sequence files exactly.
        /// </summary>
        public const string PROP_TG_TCC_VALUE = "LTT.TCCValue";
        public const string PROP_TG_STATION_STATES = "LTT.StationStates";
        public const string PROP_TG_NUM_STATIONS = "LTT.NumStations";

        public const string PROP_FG_COMMERR = "MesSy.CommErrorCode";
        public const string PROP_FG_COMMSTR = "MesSy.LastCommString";

        // Valid from step or sequence context
        public const string PROP_STATION_INDEX = "LTT.Station.Index";

        // Valid from step context
        public const string PROP_STATION_RUNTIME = "LTT.Station.Runtime";
        public const string PROP_STATION_ELECTRIC_RUNTIME = "LTT.Station.ElectricRuntime";
        public const string PROP_STATION_TESTORDER = "LTT.Station.TestOrder";
        public const string PROP_STATION_QUALNAME = "LTT.Station.QualName";
        public const string PROP_STATION_DUTNAME = "LTT.Station.DutName";
        public const string PROP_STATION_VOLTAGE = "LTT.Station.Voltage";
        public const string PROP_STATION_VOLTAGE_OVERRIDE = "LTT.Station.VoltageOverride";
        public const string PROP_STATION_TEMPERATURE = "LTT.Station.Temperature";
        public const string PROP_STATION_HUMIDITY = "LTT.Station.Humidity";
        public const string PROP_STATION_OM = "LTT.Station.OpMode";
        public const string PROP_STATION_CYCLES = "LTT.Station.Cycles";
        public const string PROP_STATION_REC_ACTIVE = "LTT.Station.RecordingActive";
        public const string PROP_STATION_TCC_CHANGE = "LTT.Station.TccChange";
        public const string PROP_STATION_STOP = "LTT.Station.Stop";
        public const string PROP_STATION_PROC_ALL = "LTT.Station.ProcessAllResults";
        public const string PROP_DYN_VALUE_PREFIX = "dynCol_";
    }
}
