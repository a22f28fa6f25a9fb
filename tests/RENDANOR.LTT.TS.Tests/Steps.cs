/*
 * Builds sequence contexts for the TS module tests. Context wraps a step with fixed socket and
 * station values. Ltt fills a limit step's LimitStepData, wraps the step with Context and then
 * stores the measured value under the name that the step's DataSource points to. Tests in this
 * assembly run one after another.
 */
using NationalInstruments.TestStand.Interop.API;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace RENDANOR.LTT.TS.Tests
{
    /// <summary>
    /// What TestStand's sequences would hand the module: contexts with a step and station data.
    /// </summary>
    public static class Steps
    {
        public static SequenceContextNode Context(StepNode step)
        {
            var context = new SequenceContextNode(step);
            // Numeric values are stored as doubles, such as 2.0 and 3.0, not as ints.
            context.Set("Runstate.TestSockets.MyIndex", 2.0);
            context.Set("LTT.Station.RecordingActive", true);
            context.Set("LTT.Station.TccChange", false);
            context.Set("LTT.Station.Index", 3.0);
            context.Set("LTT.Station.DutName", "D1");
            context.Set("LTT.Station.Temperature", 23.5);
            return context;
        }

        /// <summary>
        /// An LTT limit step measuring Locals.Meas of the context against the signal's limits.
        /// </summary>
        public static SequenceContextNode Ltt(string signal, string comparator, double measured, double low, double high, string stepType = "DynamicLttLimitTest")
        {
            var step = new StepNode(signal + " check", stepType, "MainSequence");
            step.Set("Result.Numeric", 0.0);
            step.Set("Result.String", "");
            step.Set("Result.Units", "");
            step.Set("LimitStepData.DataSource", "Locals.Meas");
            step.Set("LimitStepData.Comparator", comparator);
            step.Set("LimitStepData.Signal", "");
            step.Set("LimitStepData.Limit", "");
            step.Set("LimitStepData.DutType", "");
            step.Set("LimitStepData.LimitData.DataType", 0.0);
            // Names are stored as quoted strings built from the signal: signal "Vbat" gives "Vbat"
            // in quotes here and "VbatLimit" in quotes on the next line.
            step.Set("LimitStepData.LimitData.SignalName", "\"" + signal + "\"");
            step.Set("LimitStepData.LimitData.LimitName", "\"" + signal + "Limit\"");
            step.Set("LimitStepData.LimitData.DutType", "\"Pump\"");
            step.Set("LimitStepData.LimitData.Unit", "V");
            // low and high go into NumVal1 and NumVal2 exactly as passed; nothing here checks that
            // low is below high.
            step.Set("LimitStepData.LimitData.NumVal1", low);
            step.Set("LimitStepData.LimitData.NumVal2", high);
            step.Set("LimitStepData.LimitData.StringVal", "");
            step.Set("LimitStepData.LimitData.Found", false);
            // The station values are set on the context, not the step, so every Ltt step shares
            // the same socket 2, station 3 and DUT "D1".
            SequenceContextNode context = Context(step);
            // Set on the context because DataSource names "Locals.Meas"; a different DataSource
            // would leave the measurement unread.
            context.Set("Locals.Meas", measured);
            return context;
        }
    }
}
