using RENDANOR.LTT.Model.EF;

namespace RENDANOR.LTT.ViewModels.TestStation
{
    /// <summary>
    /// One error of a station's DUT with its counts.
    /// </summary>
    public class DutErrorViewModel
    {
        public DutErrorViewModel(string description, string cSharpErrorText, bool enabled)
        {
            Description = description;
            CSharpErrorText = cSharpErrorText;
            ErrorEnabled = enabled;
        }

        public string Description { get; }
        public string CSharpErrorText { get; }
        public int ErrorNumber { get; set; }
        public bool ErrorEnabled { get; set; }
        public bool ErrorStateDisabled { get; set; }
        public DutError DutError { get; } = new DutError();

        /// <summary>
        /// The count shown and exported: the total count.
        /// </summary>
        public int ErrorCount => DutError.ErrorTotalCount;

        public int ErrorTotalCount => DutError.ErrorTotalCount;
    }
}
