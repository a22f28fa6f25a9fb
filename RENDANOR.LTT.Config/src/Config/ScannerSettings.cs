namespace RENDANOR.LTT.Config
{
    /// <summary>
    /// The barcode scanner: the longest accepted code and the prefixes that tell stations, cables
    /// and DUTs apart.
    /// </summary>
    public class ScannerSettings
    {
        public int ScannerMaxChars { get; set; } = 20;
        public string ScannerStationPrefix { get; set; } = "ST";
        public string ScannerCablePrefix { get; set; } = "CA";
        public string ScannerDutPrefix { get; set; } = "DUT";
    }
}
