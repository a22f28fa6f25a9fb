namespace RENDANOR.LTT.ViewModels.Dialogs.TestStationScanner
{
    /// <summary>
    /// One row of the scanner dialog: a station with the cable that reserves it and the DUT
    /// mounted there.
    /// </summary>
    public class TestStationConfigScanResult
    {
        public TestStationConfigScanResult(string stationName)
        {
            Station = new Device(stationName);
        }

        public Device Station { get; }
        public Device Cable { get; } = new Device();
        public Device Dut { get; } = new Device();
    }
}
