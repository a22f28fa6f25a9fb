/*
 * Ordered list of frame destinations searched linearly by frame id. Duplicate ids are allowed, and
 * the first match wins. Callers check ContainsFrameID before GetFrameDestination.
 */
using System.Collections.Generic;

namespace MesSyStreaming.TestStandInterface
{
    public class TdmsMapping
    {
        public List<FrameDestination> frameDestinations = new List<FrameDestination>();

        public void AddFrameDestination(FrameDestination frameDestination)
        {
            frameDestinations.Add(frameDestination);
        }

        public bool ContainsFrameID(uint FrameID)
        {
            foreach (var frameDestination in frameDestinations)
            {
                if(frameDestination.FrameID == FrameID)
                {
                    return true;
                }
            }
            return false;
        }

        public FrameDestination GetFrameDestination(uint FrameID)
        {
            foreach (var frameDestination in frameDestinations)
            {
                if (frameDestination.FrameID == FrameID)
                {
                    return frameDestination;
                }
            }
            // An unknown id throws a general Exception rather than returning null.
            throw new System.Exception("FrameID not found: " + FrameID.ToString());
        }
    }
}
