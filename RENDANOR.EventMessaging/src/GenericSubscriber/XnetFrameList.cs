/*
 * Collects XnetFrame objects in one in-memory list, either as given or built from their field
 * values, and hands that list out through GetList.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace RENDANOR.EventMessaging.GenericSubscriber
{
    /// <summary>
    /// GetList returns the live list, so changes made through it alter this object.
    /// </summary>
    public class XnetFrameList 
    {
        /// <summary>
        /// Starts empty, so GetList returns an empty list rather than null before any frame is
        /// added.
        /// </summary>
        List<XnetFrame> xnetFrames = new List<XnetFrame>();
    
        public void AddFrame(XnetFrame xnetFrame)
        {
            xnetFrames.Add(xnetFrame);    
        }

        /// <summary>
        /// Passes its arguments unchanged, in the same order, to the XnetFrame constructor and
        /// appends the result.
        /// </summary>
        public void AddFrame (List<XnetSignal> Signals, string NameShort, string Comment, int ConfigStatus, byte[] DefaultPayload, uint ID,
                    uint PayLength, bool CanIdExtended, uint CanTimingType, double CanTxTime)
        {
            xnetFrames.Add(new XnetFrame(Signals, NameShort, Comment, ConfigStatus, DefaultPayload, ID, PayLength, CanIdExtended, CanTimingType, CanTxTime));
        }
        public List<XnetFrame> GetList()
        {
            return xnetFrames;
        }
    }
}
