/*
 * General LTT settings; ProjectName stays LTT when the XML omits it.
 */
namespace RENDANOR.LTT.Config
{
    public class LttSettings
    {
        public string ProjectName { get; set; } = "LTT";
    }
}
