/*
 * Captures a serializable snapshot of a TestStand step: its name, unique id, sequence name, error
 * code and error message. Placeholder text is used when no context is given.
 */
using NationalInstruments.TestStand.Interop.API;
using System;

namespace RENDANOR.LTT.TS
{
    [Serializable]
    public class TestStep
    {
        public TestStep()
        {
            StepId = "unknown step id";
            StepName = "unknown step";
            SeqName = "unknown sequence";
            ErrorCode = 0;
            ErrorMsg = string.Empty;
        }

        /// <summary>
        /// The code and message are copied whether or not an error occurred. Only when
        /// Error.Occurred is true is the message prefixed: for example, step Init in sequence Main
        /// gives "Step: Init" and "Seq: Main" on separate lines, then the original message.
        /// </summary>
        public TestStep(SequenceContext context)
            : this()
        {
            if (context != null)
            {
                this.StepName = context.Step.Name;
                this.StepId = context.Step.UniqueStepId;
                this.SeqName = context.Step.Sequence.Name;

                bool errorObs = context.Step.AsPropertyObject().GetValBoolean("Result.Error.Occurred", 1);
                this.ErrorCode = (int)context.Step.AsPropertyObject().GetValNumber("Result.Error.Code", 1);
                this.ErrorMsg = context.Step.AsPropertyObject().GetValString("Result.Error.Msg", 1);

                if (errorObs)
                {
                    this.ErrorMsg = string.Format("Step: {0}" + Environment.NewLine +
                        "Seq: {1}" + Environment.NewLine, this.StepName, this.SeqName) + this.ErrorMsg;
                }
            }
        }

        public int ErrorCode { get; set; }
        public string ErrorMsg { get; set; }
        public string SeqName { get; set; }
        public string StepId { get; set; }
        public string StepName { get; set; }

        /// <summary>
        /// For example, step Init in sequence Main gives "TestStep:Init|Main".
        /// </summary>
        public override string ToString()
        {
            return "TestStep:" + this.StepName + "|" + this.SeqName;
        }
    }
}
