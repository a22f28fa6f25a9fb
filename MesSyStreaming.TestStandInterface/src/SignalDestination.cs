/*
 * Immutable pair linking a decoded signal name to the TDMS channel that receives its value.
 */
namespace MesSyStreaming.TestStandInterface
{
    public class SignalDestination
    {
        public string SignalName { get; }
        public string TdmsChannel { get; }

        public SignalDestination(string SignalName, string TdmsChannel)
        {
            this.SignalName = SignalName;
            this.TdmsChannel = TdmsChannel;
        }
    }
}
