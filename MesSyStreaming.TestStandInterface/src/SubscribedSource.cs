/*
 * Plain data holder naming one streaming source by microcontroller index and controller source,
 * the same two numbers MesSyCanLinPublicationDetails carries.
 */
namespace MesSyStreaming.TestStandInterface
{
    public class SubscribedSource
    {
        /// <summary>
        /// Leaves the name null and both numbers at zero.
        /// </summary>
        public SubscribedSource()
        {
        }

        public int MicrocontrollerIndex { get; set; }
        public int ControllerSourceToStream { get; set; }
        public string NameOfStreamingSource { get; set; }

        public SubscribedSource(int MicrocontrollerIndex, int ControllerSourceToStream, string NameOfStreamingSource)
        {
            this.MicrocontrollerIndex = MicrocontrollerIndex;
            this.ControllerSourceToStream = ControllerSourceToStream;
            this.NameOfStreamingSource = NameOfStreamingSource;
        }
    }
}
