using RENDANOR.TDMS.Writer;

namespace RENDANOR.EventMessaging.GenericSubscriber
{
    /// <summary>
    /// A message that writes itself into a TDMS file: CreateProperties once per file, from the
    /// file's first message, then AppendToTdms for every message.
    /// </summary>
    public interface ISupportTdms
    {
        void AppendToTdms(TdmsWriter tdmsWriter, ISubscription subscription);
        void CreateProperties(TdmsWriter tdmsWriter, ISubscription subscription);
    }
}
