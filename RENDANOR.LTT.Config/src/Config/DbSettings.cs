namespace RENDANOR.LTT.Config
{
    /// <summary>
    /// The database server that measurements are recorded to, and its login.
    /// </summary>
    public class DbSettings
    {
        public string ConfigDbServer { get; set; } = "localhost";
        public string ConfigDbUser { get; set; } = "ltt";
        public string ConfigDbPass { get; set; } = "ltt";
    }
}
