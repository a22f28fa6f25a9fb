namespace RENDANOR.TDMS.Writer
{
    /// <summary>
    /// Linear scaling of a channel: scaled = gain * raw + offset.
    /// </summary>
    public class TdmsChannelScalingInformation
    {
        public double gain;
        public double offset;

        public TdmsChannelScalingInformation(double gain, double offset)
        {
            this.gain = gain;
            this.offset = offset;
        }

        public void RecalculateScalingInformation(double gain, double offset)
        {
            this.gain = gain;
            this.offset = offset;
        }
    }
}
