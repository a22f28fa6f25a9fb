/*
 * Groups the four settings sections, each created with its defaults, so a section missing from
 * MainConfig.xml keeps those defaults.
 */
namespace RENDANOR.LTT.Config
{
    /// <summary>
    /// The main LTT configuration (MainConfig.xml).
    /// </summary>
    public class LttMainConfig
    {
        public PathSettings Paths { get; set; } = new PathSettings();
        public ScannerSettings ScannerSettings { get; set; } = new ScannerSettings();
        public LttSettings LttSettings { get; set; } = new LttSettings();
        public DbSettings DbSettings { get; set; } = new DbSettings();
    }
}
