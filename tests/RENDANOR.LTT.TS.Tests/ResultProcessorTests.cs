/*
 * Checks ResultProcessor.EvaluateLttStepStatus on simulated TestStand contexts: each numeric
 * comparator, string, static and error-counter limit steps, and a step of another kind. It then
 * checks the value formatter, the IsValidResult step type filter and how TestStep reads a step's
 * error.
 */
using System;
using NationalInstruments.TestStand.Interop.API;
using Xunit;

namespace RENDANOR.LTT.TS.Tests
{
    public class EvaluationTests
    {
        /// <summary>
        /// Runs the evaluation with a fresh processor and returns the status it leaves on the step.
        /// </summary>
        private static string Evaluate(SequenceContextNode context)
        {
            new ResultProcessor().EvaluateLttStepStatus(context);
            return ((StepNode)context.Step).ResultStatus;
        }

        /// <summary>
        /// Each row gives a value that passes; the failing value is derived in the test body. An
        /// unknown comparator is expected to leave the status empty in both cases.
        /// </summary>
        [Theory]
        [InlineData("EQ", 1, "Passed", "Failed")]
        [InlineData("NE", 2, "Passed", "Failed")]
        [InlineData("GT", 2, "Passed", "Failed")]
        [InlineData("LT", 4, "Passed", "Failed")]
        [InlineData("GE", 1, "Passed", "Failed")]
        [InlineData("LE", 5, "Passed", "Failed")]
        [InlineData("GTLT", 3, "Passed", "Failed")]
        [InlineData("GELE", 5, "Passed", "Failed")]
        [InlineData("GELT", 1, "Passed", "Failed")]
        [InlineData("GTLE", 5, "Passed", "Failed")]
        [InlineData("LTGT", 0, "Passed", "Failed")]
        [InlineData("LEGE", 1, "Passed", "Failed")]
        [InlineData("LTGE", 5, "Passed", "Failed")]
        [InlineData("LEGT", 6, "Passed", "Failed")]
        [InlineData("??", 3, "", "")]
        public void NumericLimitsFollowTheComparator(string comparator, double passing, string passed, string failed)
        {
            // Low limit 1 (NumVal1), high limit 5 (NumVal2); 3 lies inside, 1 and 5 on the bounds.
            double failing = comparator == "EQ" ? 3 : comparator == "NE" ? 1 : comparator.StartsWith("L") && comparator.Length == 4 ? 3 : comparator == "LT" || comparator == "LE" ? 6 : 0;
            // For the failing value, EQ takes 3 and NE takes 1. The four-letter comparators
            // starting with L pass outside the range, so they fail at 3, inside it: LTGT, for
            // example, passes at 0 and fails at 3. LT and LE fail at 6, and the rest fail at 0,
            // below the low limit.
            Assert.Equal(passed, Evaluate(Steps.Ltt("SupplyVoltage", comparator, passing, 1, 5)));
            Assert.Equal(failed, Evaluate(Steps.Ltt("SupplyVoltage", comparator, failing, 1, 5)));
        }

        [Fact]
        public void StringStaticAndCounterLimitsAndOtherStepsAreEvaluatedAsTheirKind()
        {
            // With DataType 1.0 and StringVal set, the step compares text: equal text passes and
            // is copied to Step.Result.String, while other text fails.
            SequenceContextNode text = Steps.Ltt("Firmware", "EQ", 0, 0, 0);
            text.Set("Step.LimitStepData.LimitData.DataType", 1.0);
            text.Set("Step.LimitStepData.LimitData.StringVal", "1.2.3");
            text.Set("Locals.Meas", "1.2.3");
            Assert.Equal("Passed", Evaluate(text));
            Assert.Equal("1.2.3", text.GetValString("Step.Result.String", 0));
            text.Set("Locals.Meas", "1.2.4");
            Assert.Equal("Failed", Evaluate(text));

            // A static step gets the measurement as the string "4.5"; evaluation converts it to
            // 4.5 and fills in the found flag, units, signal and DUT type.
            SequenceContextNode coerced = Steps.Ltt("SupplyVoltage", "GELE", 0, 1, 5, "StaticLttLimitTest");
            coerced.Set("Locals.Meas", "4.5");
            Assert.Equal("Passed", Evaluate(coerced));
            Assert.True(coerced.GetValBoolean("Step.LimitStepData.LimitData.Found", 0));
            Assert.Equal(4.5, coerced.GetValNumber("Step.Result.Numeric", 0));
            Assert.Equal("V", coerced.GetValString("Step.Result.Units", 0));
            Assert.Equal("SupplyVoltage", coerced.GetValString("Step.LimitStepData.Signal", 0));
            Assert.Equal("Pump", coerced.GetValString("Step.LimitStepData.DutType", 0));

            // The measured 9 lies outside 1 to 5, yet it passes while the error counter is 0. With
            // a measurement of 3, inside the limits, a counter of 2 fails and a counter of -1
            // passes.
            SequenceContextNode counter = Steps.Ltt("SupplyVoltage", "GELE", 9, 1, 5);
            counter.Set("Step.LimitStepData.SsvErrorCounter", 0.0);
            Assert.Equal("Passed", Evaluate(counter));
            counter.Set("Locals.Meas", 3.0);
            counter.Set("Step.LimitStepData.SsvErrorCounter", 2.0);
            Assert.Equal("Failed", Evaluate(counter));
            counter.Set("Step.LimitStepData.SsvErrorCounter", -1.0);
            Assert.Equal("Passed", Evaluate(counter));

            // This step keeps the status it already has.
            var other = new StepNode("Plain", "NumericLimitTest", "MainSequence");
            other.ResultStatus = "Done";
            SequenceContextNode plain = Steps.Context(other);
            Assert.Equal("Done", Evaluate(plain));
        }

        [Fact]
        public void ValuesAreFormattedAsAsked()
        {
            // %i rounds 2.7 to 3, %x gives uppercase hex with a 0x prefix, %#B gives binary with a
            // 0b prefix, and text before the % is dropped. Strings come back unchanged, and %s
            // prints an integer as it is.
            Assert.Equal("3", ResultProcessor.GetFormattedValue(2.7, "%i"));
            Assert.Equal("0xFF", ResultProcessor.GetFormattedValue(255.0, "%x"));
            Assert.Equal("0b101", ResultProcessor.GetFormattedValue(5.0, "%#B"));
            Assert.Equal("3.14", ResultProcessor.GetFormattedValue(3.14159, "%.2f"));
            Assert.Equal("3.1", ResultProcessor.GetFormattedValue(3.14159, "value:%.1f"));
            Assert.Equal("abc", ResultProcessor.GetFormattedValue("abc", "%x"));
            Assert.Equal("7", ResultProcessor.GetFormattedValue(7, "%s"));

            // NumericLimitTest and MesSyII_DUT_Communication steps count as results; Action steps
            // do not.
            Assert.True(ResultProcessor.IsValidResult(new StepNode("a", "NumericLimitTest", "s")));
            Assert.True(ResultProcessor.IsValidResult(new StepNode("a", "MesSyII_DUT_Communication", "s")));
            Assert.False(ResultProcessor.IsValidResult(new StepNode("a", "Action", "s")));
        }

        [Fact]
        public void TestStepCarriesTheStepsError()
        {
            var step = new StepNode("Read", "Action", "Main");
            var clean = new TestStep(Steps.Context(step));
            // Without an error, the code is 0 and the message is empty; StepId is the step's
            // UniqueStepId.
            Assert.Equal(new object[] { "Read", "Main", 0, "" }, new object[] { clean.StepName, clean.SeqName, clean.ErrorCode, clean.ErrorMsg });
            Assert.Equal(step.UniqueStepId, clean.StepId);

            step.Set("Result.Error.Occurred", true);
            step.Set("Result.Error.Code", -17.0);
            step.Set("Result.Error.Msg", "timeout");
            var failed = new TestStep(Steps.Context(step));
            Assert.Equal(-17, failed.ErrorCode);
            // The numeric code -17.0 becomes the int -17, and the message is prefixed with the
            // step and sequence names, one per line.
            Assert.Equal("Step: Read" + Environment.NewLine + "Seq: Main" + Environment.NewLine + "timeout", failed.ErrorMsg);
            // A null context gives a placeholder step name instead of throwing.
            Assert.Equal("unknown step", new TestStep(null).StepName);
        }
    }
}
