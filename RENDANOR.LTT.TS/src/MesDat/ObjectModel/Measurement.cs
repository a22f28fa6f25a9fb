namespace RENDANOR.LTT.MesDat.ObjectModel
{
    /// <summary>
    /// A recorded signal.
    /// </summary>
    public class Measurement
    {
        public uint ID { get; set; }
        public string Name { get; set; }
    }
}
