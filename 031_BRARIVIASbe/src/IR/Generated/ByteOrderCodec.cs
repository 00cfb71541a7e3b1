/*
 * Byte codes for byte order, with 255 as the null value.
 */
namespace BRARIVIA.Sbe.IR.Generated
{
    public enum ByteOrderCodec : byte
    {
        SBE_LITTLE_ENDIAN = 0,
        SBE_BIG_ENDIAN = 1,
        NULL_VALUE = 255
    }
}
