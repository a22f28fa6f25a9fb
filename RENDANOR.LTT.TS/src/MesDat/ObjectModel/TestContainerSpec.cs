using System.Collections.Generic;

namespace RENDANOR.LTT.MesDat.ObjectModel
{
    /// <summary>
    /// What a test container holds the measurements of: a DUT in a test order of a project.
    /// </summary>
    public class TestContainerSpec
    {
        public string ProjectID { get; set; }
        public string TestOrderID { get; set; }
        public string DutType { get; set; }
        public string DutName { get; set; }
        public List<Measurement> Measurements { get; set; } = new List<Measurement>();
    }
}
