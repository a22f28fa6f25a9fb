namespace RENDANOR.LTT.Model.EF
{
    /// <summary>
    /// The counts of one error on one station: in all and since the last reset of the temporary
    /// counters.
    /// </summary>
    public class DutError
    {
        public int ErrorTotalCount { get; set; }
        public int ErrorTempCount { get; set; }
    }
}
