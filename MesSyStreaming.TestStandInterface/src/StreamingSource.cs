namespace MesSyStreaming.TestStandInterface
{
    /// <summary>
    /// The source on a MesSy controller, sent in the high nibble of a packet's byte 5. The values
    /// follow the declaration order: ControllerCanChannel0 = 0, ControllerCanChannel1 = 1,
    /// ControllerSerialChannel0 = 2 ... ControllerSerialChannel4 = 6.
    /// </summary>
    public enum StreamingSource
    {
        ControllerCanChannel0 = 0,
        ControllerCanChannel1 = 1,
        ControllerSerialChannel0 = 2,
        ControllerSerialChannel1 = 3,
        ControllerSerialChannel2 = 4,
        ControllerSerialChannel3 = 5,
        ControllerSerialChannel4 = 6
    }
}
