namespace RENDANOR.LTT.Model.EF
{
    public class DutType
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
