/*
 * Whether a measurement data model is initialized for reading or writing.
 */
namespace RENDANOR.LTT.MesDat
{
    public enum ModelDirection
    {
        Read,
        Write
    }
}
