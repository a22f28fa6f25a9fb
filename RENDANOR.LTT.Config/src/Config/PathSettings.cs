namespace RENDANOR.LTT.Config
{
    /// <summary>
    /// Where LTT writes its files; the values may hold the tags of VariableResolver.
    /// </summary>
    public class PathSettings
    {
        public string ErrorOverviewBasePath { get; set; } = "ErrorOverview/<ProjectID>";
        public string TemporaryErrorOverviewFilePattern { get; set; } = "<ProjectID>_<TestOrderID>_temporary.csv";
        public string GlobalErrorOverviewFilePattern { get; set; } = "<ProjectID>_<TestOrderID>.csv";
        public string DataLogsBasePath { get; set; } = "DataLogs";
    }
}
