/*
 * Static entry point that forwards each call to one CommonApiCore created with the class.
 * AsciiFileProperties carries the path, size limit and format of an ASCII output file.
 */
namespace MesSyStreaming.TestStandInterface
{
    public class AsciiFileProperties
    {
        public string filePath { get; }
        public int maxFileSize { get; } // [byte]
        /// <summary>
        /// The CAN/LIN core casts this to FileFormat to choose the converter.
        /// </summary>
        public int fileFormat { get; }

        /// <summary>
        /// The conversion uses int arithmetic: 5 MB gives 5 * 1024 * 1024 = 5,242,880 bytes, and
        /// 2048 MB or more overflows.
        /// </summary>
        public AsciiFileProperties(string filePath, int maxFileSizeInMegaByte, int fileFormat)
        {
            this.filePath = filePath;
            // Megabytes to bytes, the unit AsciiFileWriter compares with the file length.
            this.maxFileSize = maxFileSizeInMegaByte * 1024 * 1024;
            this.fileFormat = fileFormat;
        }
    }

    public static class CommonApi
    {
        /// <summary>
        /// Created once at type initialization and shared by every caller.
        /// </summary>
        private static CommonApiCore ApiCore = new CommonApiCore();

        public static bool StopStreaming(string StreamIdentifier, int NumberOfPublicationDelays)
        {
            return ApiCore.StopStreaming(StreamIdentifier, NumberOfPublicationDelays);
        }

        public static void WriteTraceToFile(string StreamIdentifier, int NumberOfPublicationDelays)
        {
            ApiCore.WriteTraceToFile(StreamIdentifier, NumberOfPublicationDelays);
        }

        public static StreamType GetStreamType(string StreamIdentifier)
        {
            return ApiCore.GetStreamType(StreamIdentifier);
        }

        public static long GetPublisherTicks(string StreamIdentifier)
        {
            return ApiCore.GetPublisherTicks(StreamIdentifier);
        }

        public static string GetStreamingVersion()
        {
            return ApiCore.GetVersionInfo();
        }
    }
}
