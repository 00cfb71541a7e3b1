/*
 * Byte codes for presence, with 255 as the null value.
 */
namespace BRARIVIA.Sbe.IR.Generated
{
    public enum PresenceCodec : byte
    {
        SBE_REQUIRED = 0,
        SBE_OPTIONAL = 1,
        SBE_CONSTANT = 2,
        NULL_VALUE = 255
    }
}
