namespace RENDANOR.LTT.Model.EF
{
    /// <summary>
    /// A device under test.
    /// </summary>
    public class DUT
    {
        private string _name = string.Empty;

        /// <summary>
        /// Never null: null is stored as an empty string.
        /// </summary>
        public string Name
        {
            get => _name;
            set => _name = value ?? string.Empty;
        }
    }
}
