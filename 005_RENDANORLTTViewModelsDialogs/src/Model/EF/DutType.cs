namespace RENDANOR.LTT.Model.EF
{
    public class DutType
    {
        public string Name { get; set; } = string.Empty;
    }
}
