/*
 * Describes one mapped frame: its id, the TDMS channel group it writes to, and an ordered list of
 * signal-to-channel pairs. CanTdmsConverter emits one value per entry in that list.
 */
using System.Collections.Generic;

namespace MesSyStreaming.TestStandInterface
{
    public class FrameDestination
    {
        public string ChannelGroupName { get; }
        public uint FrameID { get; }

        /// <summary>
        /// A public list without duplicate checks. Adding a signal twice makes the converter decode
        /// and emit it twice.
        /// </summary>
        public List<SignalDestination> signalDestinations=new List<SignalDestination>();

        public FrameDestination(string ChannelGroupName, uint FrameID)
        {
            this.ChannelGroupName = ChannelGroupName;
            this.FrameID = FrameID;
        }

        public void AddSignalDestination(string SignalName, string TdmsChannel)
        {
            signalDestinations.Add(new SignalDestination(SignalName, TdmsChannel));
        }
    }
}
