namespace RENDANOR.LTT.MesDat.ObjectModel
{
    /// <summary>
    /// The kind of an LTT limit (Step.LimitStepData.LimitData.DataType).
    /// </summary>
    public enum LimitDataType
    {
        Numeric = 0,
        String = 1
    }
}
