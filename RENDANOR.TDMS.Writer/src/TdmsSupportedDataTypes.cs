namespace RENDANOR.TDMS.Writer
{
    /// <summary>
    /// Data types a TDMS channel can hold. Callers outside .NET (LabVIEW, TestStand) pass them as
    /// numbers: Boolean = 0, Double = 1, Float = 2, Int16 = 3, Int32 = 4, Int64 = 5, Int8 = 6,
    /// String = 7, UInt16 = 8, UInt32 = 9, UInt64 = 10, UInt8 = 11, DateTime = 12.
    /// </summary>
    public enum TdmsSupportedDataTypes : int
    {
        Boolean = 0,
        Double = 1,
        Float = 2,
        Int16 = 3,
        Int32 = 4,
        Int64 = 5,
        Int8 = 6,
        String = 7,
        UInt16 = 8,
        UInt32 = 9,
        UInt64 = 10,
        UInt8 = 11,
        DateTime = 12
    }
}
