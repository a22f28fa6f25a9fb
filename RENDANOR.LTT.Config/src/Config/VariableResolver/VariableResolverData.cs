namespace RENDANOR.LTT.Config.VariableResolver
{
    /// <summary>
    /// The values that replace the tags of a path pattern.
    /// </summary>
    public class VariableResolverData
    {
        public string ProjectID { get; set; }
        public string TestOrderID { get; set; }
        public string DutType { get; set; }
        public string DutName { get; set; }
    }
}
