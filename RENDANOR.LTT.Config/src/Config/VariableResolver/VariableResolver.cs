namespace RENDANOR.LTT.Config.VariableResolver
{
    /// <summary>
    /// Replaces the tags &lt;ProjectID&gt;, &lt;TestOrderID&gt;, &lt;DutType&gt; and &lt;DutName&gt;
    /// of a pattern with their values (null gives ""); other tags stay as they are.
    /// </summary>
    public class VariableResolver
    {
        public string Resolve(string pattern, VariableResolverData data)
        {
            return pattern
                .Replace("<ProjectID>", data.ProjectID ?? "")
                .Replace("<TestOrderID>", data.TestOrderID ?? "")
                .Replace("<DutType>", data.DutType ?? "")
                .Replace("<DutName>", data.DutName ?? "");
        }
    }
}
