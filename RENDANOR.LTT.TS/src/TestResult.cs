/*
 * Builds a plain copy of a finished step's result from TestStand. The constructor reads the step's
 * common values, then those of its step type: numeric limit, pass/fail, string, or any type whose
 * name contains LttLimitTest. After that it reads the error and the station's process-all flag.
 * Number and Text return null when a property is missing or of another type, so absent values stay
 * null.
 */
using NationalInstruments.TestStand.Interop.API;
using RENDANOR.LTT.MesDat.ObjectModel;
using System;

namespace RENDANOR.LTT.TS
{
    /// <summary>
    /// The result of a step, copied out of TestStand: it is posted to the operator display after
    /// the context is released, so it holds no TestStand object. Serializable like TestStep.
    /// ErrorNumber is the number of the DUT error (as in the error overview) that an LTT limit
    /// stands for, read from Step.LimitStepData.LimitData.ErrorNumber; steps without one have 0,
    /// and -1 marks a result that is not recorded.
    /// </summary>
    [Serializable]
    public class TestResult
    {
        public TestResult(SequenceContext context, Step step)
        {
            PropertyObject p = step.AsPropertyObject();
            StepName = step.Name;
            StepId = step.UniqueStepId;
            SequenceName = step.Sequence.Name;
            StepTypeName = step.StepType.Name;
            Status = step.ResultStatus;
            // Only the exact status Failed sets this; other statuses, Error among them, leave it
            // false.
            Failed = Status == "Failed";
            Units = Text(p, "Result.Units");

            // A step type matches only one branch; the LTT branch is last, so a name equal to one
            // of the constants above is never treated as an LTT limit.
            if (StepTypeName == LttTsConstants.PROP_STYPE_NUMLIM)
            {
                NumericResult = Number(p, "Result.Numeric");
                LowLimit = Number(p, "Limits.Low");
                HighLimit = Number(p, "Limits.High");
                Comparator = Text(p, "Comp");
            }
            else if (StepTypeName == LttTsConstants.PROP_STYPE_PASSFAIL)
            {
                // A missing pass/fail result stays null, so MeasurementRecordSetFactory records no
                // value for it.
                PassFail = p.Exists("Result.PassFail", 0) ? p.GetValBoolean("Result.PassFail", 0) : null;
            }
            else if (StepTypeName == LttTsConstants.PROP_STYPE_STRING)
            {
                StringResult = Text(p, "Result.String");
                StringLimit = Text(p, "Limits.String");
            }
            else if (StepTypeName.Contains("LttLimitTest"))
            {
                // A missing DataType counts as 0, Numeric; the limit then fills NumericResult and
                // leaves StringResult null, or the reverse for String.
                bool numeric = (LimitDataType)(int)(Number(p, "LimitStepData.LimitData.DataType") ?? 0) == LimitDataType.Numeric;
                NumericResult = numeric ? Number(p, "Result.Numeric") : null;
                StringResult = numeric ? null : Text(p, "Result.String");
                LowLimit = Number(p, "LimitStepData.LimitData.NumVal1");
                HighLimit = Number(p, "LimitStepData.LimitData.NumVal2");
                StringLimit = Text(p, "LimitStepData.LimitData.StringVal");
                Comparator = Text(p, "LimitStepData.Comparator");
                Signal = Text(p, "LimitStepData.Signal");
                LimitName = Text(p, "LimitStepData.Limit");
                DutType = Text(p, "LimitStepData.DutType");
                // A missing number gives 0; a fractional value is cut toward zero, 3.7 giving 3.
                ErrorNumber = (int)(Number(p, "LimitStepData.LimitData.ErrorNumber") ?? 0);
            }

            // The error is read as TestStep reads it.
            ErrorOccurred = p.GetValBoolean("Result.Error.Occurred", 1);
            ErrorCode = (int)p.GetValNumber("Result.Error.Code", 1);
            ErrorMsg = p.GetValString("Result.Error.Msg", 1);

            PropertyObject c = context.AsPropertyObject();
            // Missing counts as false.
            ProcessAll = c.Exists(LttTsConstants.PROP_STATION_PROC_ALL, 0) && c.GetValBoolean(LttTsConstants.PROP_STATION_PROC_ALL, 0);
        }

        /// <summary>
        /// A property that exists but holds no double, such as a string, also gives null.
        /// </summary>
        private static double? Number(PropertyObject p, string path) => p.Exists(path, 0) && p.GetValVariant(path, 0) is double value ? value : null;

        /// <summary>
        /// A non-string value gives null rather than its text.
        /// </summary>
        private static string Text(PropertyObject p, string path) => p.Exists(path, 0) ? p.GetValVariant(path, 0) as string : null;

        public string StepName { get; set; }
        public string StepId { get; set; }
        public string SequenceName { get; set; }
        public string StepTypeName { get; set; }
        public string Status { get; set; }
        public bool Failed { get; set; }
        public double? NumericResult { get; set; }
        public string StringResult { get; set; }
        public bool? PassFail { get; set; }
        public double? LowLimit { get; set; }
        public double? HighLimit { get; set; }
        public string StringLimit { get; set; }
        public string Comparator { get; set; }
        /// <summary>
        /// Set only for LTT limit steps; MeasurementRecordSetFactory falls back to StepName when it
        /// is null.
        /// </summary>
        public string Signal { get; set; }
        public string LimitName { get; set; }
        public string DutType { get; set; }
        public string Units { get; set; }
        public bool ErrorOccurred { get; set; }
        public int ErrorCode { get; set; }
        public string ErrorMsg { get; set; }
        public bool ProcessAll { get; set; }
        public int ErrorNumber { get; set; }

        public override string ToString()
        {
            // Gives, for example, TestResult:Voltage|Passed.
            return "TestResult:" + StepName + "|" + Status;
        }
    }
}
