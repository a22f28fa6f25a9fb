namespace RENDANOR.LTT.ViewModels.TestStation
{
    /// <summary>
    /// The test order running on a station; it starts in configuration mode.
    /// </summary>
    public class TestOrderViewModel
    {
        public bool IsInConfigMode { get; private set; } = true;

        public void LeaveConfigMode()
        {
            IsInConfigMode = false;
        }
    }
}
