namespace RENDANOR.LTT.Model.EF
{
    /// <summary>
    /// A device under test.
    /// </summary>
    public class DUT
    {
        public string Name { get; set; } = string.Empty;
    }
}
